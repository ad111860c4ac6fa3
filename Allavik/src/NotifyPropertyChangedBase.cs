using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace Allavik
{
    /// <summary>
    /// <see cref="INotifyPropertyChanged" />의 기본 구현을 제공합니다.
    /// </summary>
    public abstract class NotifyPropertyChangedBase : INotifyPropertyChanged
    {
        /// <summary>
        /// 속성 값이 변경될 때 발생합니다.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;


        /// <summary>
        /// 지정한 속성 이름으로 <see cref="PropertyChanged" /> 이벤트를 발생시킵니다.
        /// </summary>
        /// <param name="propertyName">변경된 속성의 이름을 나타냅니다.</param>
        protected void OnPropertyChanged(string propertyName)
        {
            this.OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// 속성을 가리키는 식으로 <see cref="PropertyChanged" /> 이벤트를 발생시킵니다.
        /// </summary>
        /// <param name="expression">변경된 속성을 가리키는 식을 나타냅니다.</param>
        protected void OnPropertyChanged<T>(Expression<Func<T>> expression)
        {
            this.OnPropertyChanged(new PropertyChangedEventArgs(PropertyName.Of(expression)));
        }

        /// <summary>
        /// <see cref="PropertyChanged" /> 이벤트를 발생시킵니다.
        /// </summary>
        /// <param name="e">이벤트 인수를 나타냅니다.</param>
        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            var handler = this.PropertyChanged;
            if (handler != null)
                handler(this, e);
        }
    }
}
