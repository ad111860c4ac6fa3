namespace Allavik 
{
    /// <summary>
    /// 비동기 보고 진행률를 표현합니다.
    /// </summary>
    public interface IProgress
    {
        /// <summary>
        /// 주어진 값으로 비동기 진행률을 보고합니다.
        /// </summary>
        /// <param name="value">비동기 진행률을 나타내는 값입니다.</param>
        void Report(object value);
    }
}
