using System.Collections.ObjectModel;

namespace Allavik.Collections
{
    /// <summary>
    /// <see cref="Component{T}" />의 하위 항목 컬렉션을 표현합니다. 추가된 항목의 <see cref="Item{TContainer,TComponent}.Container" />는 이 컬렉션을 가리킵니다.
    /// </summary>
    /// <typeparam name="T">하위 항목의 형식을 나타냅니다.</typeparam>
    public class ComponentContainer<T> : ObservableCollection<T>
        where T : Component<T>
    {
        private readonly T component;


        /// <summary>
        /// <see cref="ComponentContainer{T}" />의 인스턴스를 초기화합니다.
        /// </summary>
        /// <param name="component">이 컬렉션을 소유하는 항목을 나타냅니다.</param>
        public ComponentContainer(T component)
        {
            if (component == null)
                throw Error.ArgumentNull("component");

            this.component = component;
        }


        /// <summary>
        /// 이 컬렉션을 소유하는 항목을 가져옵니다.
        /// </summary>
        public T Component
        {
            get { return this.component; }
        }


        protected override void InsertItem(int index, T item)
        {
            this.Attach(item);
            base.InsertItem(index, item);
        }

        protected override void SetItem(int index, T item)
        {
            var old = this[index];
            if (ReferenceEquals(old, item))
                return;

            this.Attach(item);
            base.SetItem(index, item);
            old.Container = null;
        }

        protected override void RemoveItem(int index)
        {
            var old = this[index];
            base.RemoveItem(index);
            old.Container = null;
        }

        protected override void ClearItems()
        {
            foreach (var item in this)
                item.Container = null;

            base.ClearItems();
        }


        private void Attach(T item)
        {
            if (item == null)
                throw Error.ArgumentNull("item");

            // 다른 컨테이너에 담긴 항목은 먼저 빼내야 함
            if (item.Container != null)
                throw Error.InvalidOperation();

            item.Container = this;
        }
    }
}
