namespace Allavik.ELibrary.ViewModels.Bookshelf {
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Linq.Expressions;
    using System.Windows.Input;
	using Allavik.Collections;
	using Allavik.Pattern.Mvvm;

	/// <summary>
	/// <see cref="ContentViewModel"/> 의 필터링을 위한 형식을 나타냅니다.
	/// </summary>
	public class FilterItem : Component<FilterItem>, INotifyPropertyChanged {
		#region 속성
		public CommandSet Commands {
			get { return this.commands; }
		}

		/// <summary>
		/// <see cref="ContentViewModel"/> 의 필터를 가져오거나 설정합니다.
		/// </summary>
		/// <value>
		/// <see cref="ContentViewModel"/> 이 필터로서의 조건을 충족하는지 여부를 정의하는
		/// <see cref="Predicate{ContentViewModel}"/> 입니다.
		/// </value>
		public virtual Predicate<ContentViewModel> Filter {
			get { return this.filter; }
			set {
				if(this.filter == value) {
					return;
				}

				this.filter = value;
				this.OnPropertyChanged(() => this.Filter);
			}
		}

		/// <summary>
		/// 필터 목록의 확장 여부를 가져오거나 설정합니다.
		/// </summary>
		/// <value>
		/// 확장 여부
		/// </value>
		/// <remarks>
		/// 이미 같은 상태라면 설정이 되지 않습니다.
		/// </remarks>
		public virtual Boolean IsExpanded {
			get { return this.isExpanded; }
			set {
				if(this.isExpanded == value) {
					return;
				}

				this.isExpanded = value;
				this.OnPropertyChanged(() => this.IsExpanded);
			}
		}

		/// <summary>
		/// 선택 여부를 가져오거나 설정합니다.
		/// </summary>
		/// <value>
		/// 선택 여부
		/// </value>
		/// <remarks>
		/// 단순 TreeView 구조에서는 마지막 선택 요소만 선택이 됩니다.
		/// </remarks>
		public virtual Boolean IsSelected {
			get { return this.isSelected; }
			set {
				if(this.isSelected == value) {
					return;
				}

				this.isSelected = value;
				this.OnPropertyChanged(() => this.IsSelected);
			}
		}

		public virtual Object Header {
			get { return this.header; }
			set {
				// Header is an Object, so this compares references; equal strings held in
				// different instances still raise the change.
				if(this.header == value) {
					return;
				}

				this.header = value;
				this.OnPropertyChanged(() => this.Header);
			}
		}

		public IList<FilterItem> Items {
			get { return this.Components; }
		}
		#endregion

		#region 생성자
		public FilterItem() {
			this.commands = new CommandSet(this);
		}
		#endregion

		#region 이벤트 처리
		/// <summary>
		/// 속성이 바뀌었을 때 발생합니다.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// 지정한 속성 이름으로 <see cref="PropertyChanged"/> 이벤트를 발생 시킵니다.
		/// </summary>
		protected void OnPropertyChanged(String propertyName) {
			this.OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
		}

		/// <summary>
		/// <see cref="PropertyName"/> 의 <code>Of&lt;T&gt;(Expression&lt;Func&lt;T&gt;&gt; expression)</code>
		/// 메소드를 사용하여 <see cref="PropertyChanged"/> 이벤트를 발생 시킵니다.
		/// </summary>
		protected void OnPropertyChanged<T>(Expression<Func<T>> expression) {
			this.OnPropertyChanged(new PropertyChangedEventArgs(PropertyName.Of(expression)));
		}

		/// <summary>
		/// <see cref="PropertyChanged"/> 이벤트를 발생 시킵니다.
		/// </summary>
		/// <param name="e">이벤트 데이터</param>
		protected virtual void OnPropertyChanged(PropertyChangedEventArgs e) {
			// When IsSelected changes, the root's selection is kept in step before listeners are
			// told, so a handler reading the root already sees the new selected node.
			if(e.PropertyName == PropertyName.Of(() => this.IsSelected)) {
				var root = this.Root;
				if(this.IsSelected) {
					root.SelectedItem = this;
				}
				else if(root.selectedItem == this) {
					// The field is cleared directly rather than through the setter, so no
					// traversal runs here. This branch is reached while the setter below is
					// clearing the previously selected node.
					root.selectedItem = null;
				}
			}

			if(this.PropertyChanged != null) {
				this.PropertyChanged(this, e);
			}
		}
		#endregion

		#region 멤버 함수
		public override String ToString()
		{
			// Falls back to the type name when there is no header.
			return (this.Header ?? this.GetType()).ToString();
		}

		/// <summary>
		/// Only the root holds the selection; reading or setting it on any other node throws.
		/// </summary>
		internal FilterItem SelectedItem {
			get {
				if(this.IsRoot == false) {
					throw Error.NotSupported();
				}

				return this.selectedItem;
			}
			private set {
				if(this.IsRoot == false) {
					throw Error.NotSupported();
				}

				if(this.selectedItem == value) {
					return;
				}

				// Every node the traversal visits is set to match value, so at most one stays
				// selected; with null, all are cleared.
				this.Traverse(node => node.IsSelected = (node == value));

				// Stored after the traversal, so the old node's own deselection still finds itself
				// here and resets it to null first.
				this.selectedItem = value;
				this.OnPropertyChanged(() => this.SelectedItem);
			}
		}

		protected override void OnContainerChanging() {
			base.OnContainerChanging();
			// Deselect before the container changes, so the tree it is leaving no longer holds it
			// as its selected item.
			this.IsSelected = false;
		}
		#endregion

		#region 하위 형식
		public class CommandSet : ViewModel {
			public   const String SelectCommandName = "Select";

			private  FilterItem owner;

			internal CommandSet(FilterItem owner) {
				if(owner == null) {
					throw Error.ArgumentNull("owner");
				}
				
				this.owner = owner;
			}

			[CanExecute(CommandName = SelectCommandName)]
			private Boolean CanSelect(Object parameter, CommandQueryContext context) {
				// Nodes without a filter cannot be selected through this command.
				return (this.owner.Filter != null);
			}

			[Execute(CommandName = SelectCommandName)]
			private void ExecuteSelect(Object parameter, CommandContext context) {
				this.owner.IsSelected = true;
			}

            public ICommand Select {get; set;}
		}
		#endregion

		#region 멤버 필드
		private CommandSet commands;

		private Predicate<ContentViewModel> filter;
		private Boolean isExpanded;
		private Boolean isSelected;
		private Object header;

		private FilterItem selectedItem;
		#endregion
	}
}
