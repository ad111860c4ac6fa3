using System;
using System.Reflection;
using Allavik.ELibrary;
using Xunit;

namespace Allavik.Tests
{
    /// <summary>
    /// The error funnel of the start: App.OnException shows a DRM error only when it finds it as the
    /// cause of what was thrown, and App.TryLogin rethrows a failed startup presentation wrapped.
    /// </summary>
    public class StartTests
    {
        [Fact]
        public void DrmErrorWrappedTwiceIsTheCauserException()
        {
            var drmError = new FasooADKExceptionException("no licence");
            var thrown = new TargetInvocationException(new AggregateException(drmError));

            var e = new ApplicationExceptionEventArgs(this, thrown, false);

            Assert.Same(thrown, e.Thrown);
            Assert.Same(drmError, e.CauserException);
            Assert.False(e.Handled);
        }
    }
}
