/*
 * Declares the application service through which code subscribes to window messages.
 */
namespace Allavik.ELibrary
{
	using System;
	using Allavik.Pattern.Mvvm.ApplicationServices;
	using Allavik.Windows.Interop;

	public interface IWindowMessage : IApplicationService
	{
		event EventHandler<MessageEventArgs> Message;
	}
}
