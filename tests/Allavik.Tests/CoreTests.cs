using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using Allavik;
using Allavik.Collections;
using Allavik.Pattern.State;
using Allavik.Pattern.WeakEvent;
using Xunit;

namespace Allavik.Tests
{
    public class CoreTests
    {
        // State-managed property

        [Fact]
        public void StateManagedPropertyIsRecomputedOnlyWhenDirty()
        {
            var computed = 0;
            var property = new StateManagedProperty<int>(new SyncStateManager(null));
            // Leaving the dirty state recomputes the value. A new property starts dirty, so the
            // first read computes 1 and the second read reuses it.
            property.State.StateChanging += (s, e) => { if (e.FromDirty) property.Value = ++computed; };

            Assert.Equal(1, property.Value);
            Assert.Equal(1, property.Value);

            property.State.IsDirty = true;
            Assert.Equal(2, property.Value);
        }

        [Fact]
        public void SyncStateManagerRejectsReentryFromStateChanging()
        {
            var state = new SyncStateManager(null);
            // Changing IsDirty from inside StateChanging counts as reentry.
            state.StateChanging += (s, e) => state.IsDirty = !state.IsDirty;

            Assert.Throws<StateManagerReentrancyNotAllowedException>(() => state.IsDirty = false);
            // The rejected change leaves the manager dirty.
            Assert.True(state.IsDirty);
        }

        [Fact]
        public void AsyncStateManagerRejectsReentryFromStateChangingButNotFromStateChanged()
        {
            var state = new AsyncStateManager();
            EventHandler<StateChangeEventArgs> reenter = (s, e) => state.IsDirty = true;
            state.StateChanging += reenter;

            Assert.Throws<StateManagerReentrancyNotAllowedException>(() => state.IsDirty = false);

            state.StateChanging -= reenter;
            // Reentry from StateChanged is allowed, so the state ends dirty again right after
            // being cleared.
            state.StateChanged += (s, e) => { if (e.FromDirty) state.IsDirty = true; };
            state.IsDirty = false;
            Assert.True(state.IsDirty);
        }

        [Fact]
        public void SyncStateManagerRecoversAfterThrowingHandler()
        {
            var state = new SyncStateManager(null);
            var fail = true;
            state.StateChanging += (s, e) => { if (fail) throw new InvalidOperationException(); };

            Assert.Throws<InvalidOperationException>(() => state.IsDirty = false);
            // A throwing handler cancels the change, and it must not leave the manager stuck; the
            // next attempt below succeeds.
            Assert.True(state.IsDirty);

            fail = false;
            state.IsDirty = false;
            Assert.False(state.IsDirty);
        }

        // Counter

        [Fact]
        public void CounterReportsCountAndAnyAndLeaseDecreasesOnce()
        {
            var counter = new Counter();
            var changes = new List<string>();
            counter.PropertyChanged += (s, e) => changes.Add(e.PropertyName);

            var lease = counter.RequestIncrement();
            counter.Increase();
            Assert.Equal(2, counter.Count);

            lease.Dispose();
            // A second Dispose of the same lease must not decrease again.
            lease.Dispose();
            Assert.Equal(1, counter.Count);
            Assert.True(counter.Any);

            counter.Decrease();
            Assert.False(counter.Any);
            // Any is reported only when the count crosses zero. Each change raises an event, and
            // the second lease Dispose raises none.
            Assert.Equal(new[] { "Count", "Any", "Count", "Count", "Count", "Any" }, changes);
        }

        [Fact]
        public void CounterAtZeroThrowsOnlyWhenAskedTo()
        {
            Assert.Equal(0, new Counter().Decrease());
            Assert.Throws<InvalidOperationException>(() => new Counter(true).Decrease());
        }

        [Fact]
        public void PropertyNameReturnsMemberNameWithoutEvaluating()
        {
            // default(Counter) is null, so this passes only because the expression is read for its
            // member name and never run.
            Assert.Equal("Count", PropertyName.Of(() => default(Counter).Count));
            // With object as the result type, the property access gets wrapped in a conversion
            // node, and the member name must still be found.
            Assert.Equal("Any", PropertyName.Of<object>(() => default(Counter).Any));
        }

        // Weak event handler

        public class Source
        {
            public event EventHandler<EventArgs> Changed;

            public static event EventHandler<EventArgs> StaticChanged;

            public int Subscribers
            {
                get { return this.Changed == null ? 0 : this.Changed.GetInvocationList().Length; }
            }

            public void Raise()
            {
                var handler = this.Changed;
                if (handler != null) handler(this, EventArgs.Empty);
            }

            public static void RaiseStatic()
            {
                var handler = StaticChanged;
                if (handler != null) handler(null, EventArgs.Empty);
            }
        }

        public class Listener
        {
            public int Calls;

            public void OnChanged(object sender, EventArgs e)
            {
                this.Calls++;
            }
        }

        /// <summary>
        /// NoInlining keeps this helper in its own frame, so nothing from it lands in the test's
        /// frame where it could keep the listener reachable.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static WeakEventHandler<EventArgs> SubscribeDroppedListener(Source source)
        {
            WeakEventHandler<EventArgs> handler = null;
            // The listener lives only on another thread's stack, so no stale reference keeps it.
            var thread = new Thread(() => handler = new WeakEventHandler<EventArgs>(source, "Changed", new Listener().OnChanged));
            thread.Start();
            thread.Join();
            return handler;
        }

        [Fact]
        public void WeakEventHandlerCallsLiveListenerAndLetsDeadOneGo()
        {
            var source = new Source();
            var listener = new Listener();
            var live = new WeakEventHandler<EventArgs>(source, "Changed", listener.OnChanged);
            var dropped = SubscribeDroppedListener(source);

            // One collection may not be enough. Each round collects, runs finalizers and raises
            // the event so the dead handler can detach; the cap of 10 rounds stops the loop if it
            // never does.
            for (var i = 0; i < 10 && !dropped.IsDisposed; i++)
            {
                GC.Collect();
                GC.WaitForPendingFinalizers();
                source.Raise();
            }

            Assert.True(dropped.IsDisposed);
            Assert.False(live.IsDisposed);
            // Only the live handler is left on the event, so the dropped one removed itself from
            // the source.
            Assert.Equal(1, source.Subscribers);
            Assert.True(listener.Calls > 0);
            // Keeps the listener reachable up to here, so the collections above cannot take the
            // live target.
            GC.KeepAlive(listener);

            live.Dispose();
            Assert.Equal(0, source.Subscribers);
        }

        [Fact]
        public void WeakEventHandlerSubscribesToStaticEvent()
        {
            var listener = new Listener();
            using (new WeakEventHandler<EventArgs>(typeof(Source), "StaticChanged", listener.OnChanged))
            {
                Source.RaiseStatic();
            }
            // After disposal, raising the event no longer reaches the listener, so Calls stays at
            // 1.
            Source.RaiseStatic();

            Assert.Equal(1, listener.Calls);
        }

        [Fact]
        public void WeakEventHandlerRejectsUnknownEventNames()
        {
            var listener = new Listener();
            Assert.Throws<ArgumentException>(() => new WeakEventHandler<EventArgs>(new Source(), "Missing", listener.OnChanged));
            // Changed is an instance event, so the static-event overload rejects it.
            Assert.Throws<ArgumentException>(() => new WeakEventHandler<EventArgs>(typeof(Source), "Changed", listener.OnChanged));
            Assert.Throws<ArgumentNullException>(() => new WeakEventHandler<EventArgs>(new Source(), null, listener.OnChanged));
        }

        // Unboxing

        [Fact]
        public void UnboxingHandlesBoxedAndNullableValues()
        {
            Assert.Equal(5, Unboxing<int>.Unbox(5));
            Assert.Equal(5, Unboxing<int?>.Unbox(5));
            // DBNull maps to null for nullable and reference targets.
            Assert.Null(Unboxing<int?>.Unbox(DBNull.Value));
            Assert.Null(Unboxing<string>.Unbox(DBNull.Value));
            // UnboxAs returns null on a type mismatch instead of throwing.
            Assert.Null(Unboxing<int?>.UnboxAs("5"));
            Assert.Equal("a", Unboxing<string>.UnboxAs("a"));

            int? nullable;
            Assert.True(Unboxing<int?>.TryUnbox(null, out nullable));
            Assert.Null(nullable);
            int value;
            Assert.False(Unboxing<int>.TryUnbox("5", out value));
        }

        [Fact]
        public void UnboxingErrorPaths()
        {
            Assert.Throws<NullReferenceException>(() => Unboxing<int>.Unbox(null));
            Assert.Throws<InvalidCastException>(() => Unboxing<int?>.Unbox("5"));
            // UnboxAs needs a target that can hold null, so a plain value type is refused.
            Assert.Throws<NotSupportedException>(() => Unboxing<int>.UnboxAs(5));
        }

        // Component tree

        public class Node : Component<Node>
        {
            public string Name;
            public int ContainerChanges;

            public Node(string name, params Node[] children)
            {
                this.Name = name;
                foreach (var child in children)
                    this.Components.Add(child);
            }

            protected override void OnContainerChanging()
            {
                this.ContainerChanges++;
            }
        }

        public class StrayNode : Component<StrayNode>
        {
            protected override ComponentContainer<StrayNode> CreateComponentContainer()
            {
                return new ComponentContainer<StrayNode>(new StrayNode());
            }
        }

        [Fact]
        public void ComponentTreeKnowsParentRootPathAndTraversesPreOrder()
        {
            Node b, c, d;
            var root = new Node("a", b = new Node("b", c = new Node("c")), d = new Node("d"));

            Assert.True(root.IsRoot);
            Assert.False(c.IsRoot);
            Assert.True(c.IsLeaf);
            Assert.Same(b, c.Parent);
            Assert.Same(root, c.Root);
            // Path runs from the root down to the node itself.
            Assert.Equal("abc", string.Concat(c.Path.Select(n => n.Name)));

            var visited = new List<string>();
            root.Traverse(n => visited.Add(n.Name));
            Assert.Equal("abcd", string.Concat(visited));

            visited.Clear();
            // Returning false stops the whole traversal after visiting c, so d is never reached.
            root.Traverse(n => { visited.Add(n.Name); return n != c; });
            Assert.Equal("abc", string.Concat(visited));
        }

        [Fact]
        public void ComponentContainerSetsAndClearsContainer()
        {
            var child = new Node("c");
            var root = new Node("a", child);

            root.Components.Remove(child);
            Assert.Null(child.Parent);
            Assert.True(child.IsRoot);
            // Two changes: one when the constructor added the child, one on removal.
            Assert.Equal(2, child.ContainerChanges);

            root.Components.Add(child);
            root.Components.Clear();
            Assert.Null(child.Parent);

            root.Components.Add(new Node("x"));
            // Setting by index takes the new node into the container and gives it its parent.
            root.Components[0] = child;
            Assert.Same(root, child.Parent);
        }

        [Fact]
        public void ComponentTreeErrorPaths()
        {
            var child = new Node("c");
            new Node("a", child);

            // A node already held by one container cannot be added to another.
            Assert.Throws<InvalidOperationException>(() => new Node("b").Components.Add(child));
            Assert.Throws<ArgumentNullException>(() => new Node("b").Components.Add(null));
            Assert.Throws<ArgumentNullException>(() => child.Traverse((Func<Node, bool>)null));
            // StrayNode's container belongs to a different node, so reading Components throws.
            Assert.Throws<InvalidOperationException>(() => new StrayNode().Components);
        }
    }
}
