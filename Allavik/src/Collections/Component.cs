using System;
using System.Collections.Generic;
using System.Linq;

namespace Allavik.Collections
{
    /// <summary>
    /// 컴포넌트 모델에 의해 조직된 트리 구조의 계산 프로세스 노드에 대한 추상화를 제공하며 <see cref="Item{TContainer,TComponent}.Container"/>를 가지지 않는 노드는 루트임을 보장합니다.
    /// </summary>
    /// <remarks>하나의 큰 시스템이 기능적으로 나누어짐을 표현하는데 가장 자연스러운 방법입니다. 항목은 오직 하나의 값만 가질 필요가 없습니다. 상속받는 클래스에 여러 속성을 선언하여도 좋습니다.</remarks>
    /// <typeparam name="T"><see cref="Component{T}"/>로부터 파생된 <see cref="Component{T}"/>의 형식 자신을 나타냅니다.</typeparam>
    public abstract class Component<T> : Item<ComponentContainer<T>, T>
    where T : Component<T>
    {
        private ComponentContainer<T> components;


        protected Component()
        {
            // 하위 컴포넌트 컬렉션은 처음 요청될 때 생성함
            this.components = null;
        }
        
        /// <summary>
        /// 주어진 항목의 부모 항목을 가져옵니다.
        /// </summary>
        /// <value><see cref="Parent"/>가 가리키는 항목.</value>
        public T Parent
        {
            // The parent is the component that owns the container holding this item, so an item
            // with no container has a null parent.
            get { return this.Container != null ? this.Container.Component : null; }
        }

        /// <summary> 
        /// 주어진 항목의 루트 항목을 가져옵니다.
        /// </summary>
        /// <value>주어진 항목의 루트 항목. 주어진 항목이 루트 항목일 경우 이것.</value>
        public T Root
        {
            get
            {
                // 부모 항목이 있는 동안 부모 항목을 추적
                var current = (T)this;
                // Walks up the parents until it reaches an item with none; the cost grows with the
                // depth of the tree.
                for (; current.Parent != null; current = current.Parent)
                    ;

                return current;
            }
        }


        /// <summary>
        /// 구조를 구성하는 하위 요소의 컬렉션을 가져옵니다.
        /// </summary>
        /// <value><see cref="ComponentContainer{T}" />의 인스턴스. 이 항목의 하위 항목 컬렉션</value>
        public ComponentContainer<T> Components
        {
            get
            {
                // 항상 생성된 항목이 리턴되어야 하며 하위 항목이 늘어나더라도 생성되는 항목은 하나이어야 함
                if (this.components == null)
                {
                    // The container is created lazily, only once, and then cached for later
                    // access.
                    var container = this.CreateComponentContainer();

                    // CreateComponentContainer가 생성한 컨테이너는 이 항목을 가리켜야 함
                    if (!ReferenceEquals(container.Component, this))
                    {
                        throw Error.InvalidOperation();
                    }

                    this.components = container;
                }

                return this.components;
            }
        }

        /// <summary>
        /// 이 항목이 루트 항목인지 여부를 가져옵니다.
        /// </summary>
        /// <value>이 항목을 저장하는 컨테이너가 없다면 참, 그렇지 않다면 거짓.</value>
        public bool IsRoot
        {
            get { return this.Container == null; }
        }

        /// <summary>
        /// 이 항목이 하위 항목을 가지지 않는지 여부를 가져옵니다.
        /// </summary>
        /// <value>하위 항목이 없다면 참, 그렇지 않다면 거짓.</value>
        public bool IsLeaf
        {
            // This reads the field rather than Components, so checking for a leaf never forces a
            // container to be created.
            get { return this.components == null || !this.components.Any(); }
        }


        /// <summary>
        /// <see cref="Components" />의 인스턴스를 생성합니다.
        /// </summary>
        /// <remarks>기본적으로 <c>return new ComponentContainer&lt;T&gt;((T)this);</c>를 실행합니다.</remarks>
        /// <returns><see cref="Components" />의 인스턴스.</returns>
        protected virtual ComponentContainer<T> CreateComponentContainer()
        {
            return new ComponentContainer<T>((T)this);
        }


        /// <summary>
        /// 이 항목의 루트 항목에서부터 이 항목까지의 경로을 구성하는 항목의 목록을 가져옵니다. 호출할 때마다 목록을 새로 만듭니다.
        /// </summary>
        /// <value>이 항목의 루트 항목에서 이 항목까지의 경로를 구성하는 항목의 컬렉션.</value>
        public IEnumerable<T> Path
        {
            get
            {
                // Items are collected from this item up to the root and then reversed. For a tree
                // A > B > C, the path of C is gathered as C, B, A and returned as A, B, C.
                var stack = new List<T>();

                // 부모 항목이 있는 동안 항목을 목록에 추가
                for (var current = (T)this; current != null; current = current.Parent)
                {
                    stack.Add(current);
                }

                return Enumerable.Reverse(stack);
            }
        }


        /// <summary>
        /// 이 항목과 모든 하위 항목에 대해 깊이 우선으로 연산을 실행합니다.
        /// </summary>
        /// <param name="func"> 조건 확인 메서드를 나타냅니다. 이 메서드는 순회 도중에 순회를 멈추고 싶을 경우 거짓을 리턴해야 합니다.</param>
        public void Traverse(Func<T, bool> func)
        {
            if (func == null)
            {
                throw Error.ArgumentNull("func");
            }

            this.TraverseCore(func);
        }

        /// <summary>
        /// 이 항목과 모든 하위 항목에 대해 깊이 우선으로 연산을 실행합니다.
        /// </summary>
        /// <param name="action"> 하위 항목이 실행할 작업을 나타냅니다.</param>
        public void Traverse(Action<T> action)
        {
            if (action == null)
            {
                throw Error.ArgumentNull("action");
            }

            // The Action overload always returns true, so it visits every item in the tree.
            this.TraverseCore(item => { action(item); return true; });
        }

        /// <summary>
        /// The traversal is pre-order: an item is visited before its children. A false returned
        /// from func propagates up and stops the whole traversal, including the remaining siblings
        /// of ancestors.
        /// </summary>
        private bool TraverseCore(Func<T, bool> func)
        {
            // 진행 중지
            if (!func((T)this))
            {
                return false;
            }

            // 하위 항목 재귀
            if (!this.IsLeaf)
            {
                foreach (T current in this.Components)
                    if (!current.TraverseCore(func))
                        return false;
            }

            // 진행 계속
            return true;
        }
    }
}
