namespace Allavik.Collections
{
    /// <summary>
    /// 컨테이너에 담기는 항목을 표현합니다.
    /// </summary>
    /// <typeparam name="TContainer">항목을 담는 컨테이너의 형식을 나타냅니다.</typeparam>
    /// <typeparam name="TComponent">항목 자신의 형식을 나타냅니다.</typeparam>
    public abstract class Item<TContainer, TComponent>
        where TContainer : class
    {
        private TContainer container;


        /// <summary>
        /// 이 항목을 담고 있는 컨테이너를 가져옵니다.
        /// </summary>
        /// <value>이 항목을 담은 컨테이너. 담겨 있지 않다면 (null) 참조.</value>
        public TContainer Container
        {
            get { return this.container; }
            internal set
            {
                if (ReferenceEquals(this.container, value))
                    return;

                this.OnContainerChanging();
                this.container = value;
            }
        }


        /// <summary>
        /// <see cref="Container" />가 변경되기 직전에 호출됩니다.
        /// </summary>
        protected virtual void OnContainerChanging()
        {
        }
    }
}
