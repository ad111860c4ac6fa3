using System;
using Allavik.Pattern.Mvvm.ApplicationServices;
using Allavik.Pattern.Mvvm.Test;
using Xunit;

namespace Allavik.Tests
{
    public class MvvmTests
    {
        public interface IGreeter : IApplicationService
        {
            string Greet();
        }

        public interface IPoliteGreeter : IGreeter
        {
        }

        public interface IUnregistered : IApplicationService
        {
        }

        public class Greeter : IPoliteGreeter
        {
            private readonly string text;

            public Greeter(string text)
            {
                this.text = text;
            }

            public string Greet()
            {
                return this.text;
            }
        }

        public class MockGreeter : MockService<IGreeter>, IGreeter
        {
            public string Greet()
            {
                // InnerService is null when nothing was registered before the mock.
                return "mock, then " + (this.InnerService == null ? "nothing" : this.InnerService.Greet());
            }
        }

        public class BrokenMock : MockService<IGreeter>
        {
        }

        [Fact]
        public void ServiceManagerReturnsNullOrTheLastRegisteredService()
        {
            // The manager is static and shared across tests, so each test registers what it reads,
            // and this interface is never registered.
            Assert.Null(ApplicationServiceManager.Get<IUnregistered>());

            ApplicationServiceManager.Register<IPoliteGreeter>(new Greeter("first"));
            // A second registration replaces the first.
            ApplicationServiceManager.Register<IPoliteGreeter>(new Greeter("second"));

            Assert.Equal("second", ApplicationServiceManager.Get<IPoliteGreeter>().Greet());
        }

        [Fact]
        public void MockServiceReplacesTheServiceUntilDisposed()
        {
            ApplicationServiceManager.Register<IGreeter>(new Greeter("real"));

            // Constructing the mock puts it in place of the registered service and keeps that
            // service as InnerService. Disposing restores it.
            using (new MockGreeter())
            {
                Assert.Equal("mock, then real", ApplicationServiceManager.Get<IGreeter>().Greet());
            }

            Assert.Equal("real", ApplicationServiceManager.Get<IGreeter>().Greet());
        }

        [Fact]
        public void MockServiceMustImplementTheServiceItReplaces()
        {
            // The mock fails at construction because it does not implement IGreeter.
            Assert.Throws<InvalidProgramException>(() => new BrokenMock());
        }
    }
}
