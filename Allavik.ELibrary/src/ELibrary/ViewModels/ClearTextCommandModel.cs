namespace Allavik.ELibrary.ViewModels
{
    using System.Windows;
    using Allavik.Pattern.Mvvm;

    /// <summary>
    /// 텍스트를 비우는 명령을 표현합니다.
    /// </summary>
    public class ClearTextCommandModel : CommandViewModel
    {
        /// <summary>
        /// 매개변수의 텍스트를 비웁니다.
        /// </summary>
        /// <param name="parameter">
        /// 명령의 매개변수입니다.
        /// </param>
        /// <param name="context">
        /// 명령 컨텍스트입니다.
        /// </param>
        protected override void Execute(dynamic parameter, CommandContext context)
        {
            // The parameter is dynamic, so any non-null object with a settable Text property
            // works, and a missing one fails at run time.
            if (parameter != null)
            {
                parameter.Text = string.Empty;
            }
        }
    }
}
