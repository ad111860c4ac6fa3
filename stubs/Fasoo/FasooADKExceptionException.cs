// Stand-in for the Fasoo DRM SDK's error (FasooADKExceptionException): thrown when protected content cannot be opened.
namespace Allavik.ELibrary
{
    using System;

    public class FasooADKExceptionException : Exception
    {
        public FasooADKExceptionException(string message)
            : base(message)
        {
        }
    }
}
