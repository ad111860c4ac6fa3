/*
 * Disposable contract whose Detach returns bytes and SetBlockCapture takes an on/off flag.
 */
using System;

namespace Allavik.ELibrary.DigitalRights.Fasoo
{
	public interface IContentAccess : IDisposable
	{
		byte[] Detach();

		void SetBlockCapture(bool isBlock);
	}
}
