/*
 * Keeps a single stack of EventHandler delegates and runs all of them when the current AppDomain
 * unloads or the process exits. AddHandler pushes under a static lock. The unload callback
 * enumerates the stack under the same lock, so a handler cannot be pushed while the stack is being
 * run. Enumeration follows Stack order, so the most recently added handler runs first.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Security;
using System.Threading;

namespace CrtImplementationDetails
{
	internal class ModuleUninitializer : Stack
	{
		/// <summary>
		/// The static lock shared by AddHandler and SingletonDomainUnload.
		/// </summary>
		private static object @lock;

		internal static ModuleUninitializer _ModuleUninitializer;

		[SecurityCritical]
		static ModuleUninitializer()
		{
			@lock = new object();
			// Creating the instance in the static constructor subscribes the unload callback as
			// soon as the type is first used.
			_ModuleUninitializer = new ModuleUninitializer();
		}

		[SecuritySafeCritical]
		private ModuleUninitializer()
		{
			// Subscribe to domain unload and process exit events to trigger uninitialization of the mixed mode assembly.

			EventHandler UnloadHandler = new EventHandler(SingletonDomainUnload);

			AppDomain.CurrentDomain.DomainUnload += UnloadHandler;
			// The same delegate handles both events, so every registered handler runs when either
			// event fires.
			AppDomain.CurrentDomain.ProcessExit += UnloadHandler;
		}

		[SecuritySafeCritical]
		internal void AddHandler(EventHandler handler)
		{
			bool lockTaken = false;

			RuntimeHelpers.PrepareConstrainedRegions();
			try
			{
				RuntimeHelpers.PrepareConstrainedRegions();
				// lockTaken becomes true only once the lock is held, so the finally block exits
				// only a lock this call actually owns.
				Monitor.Enter(@lock, ref lockTaken);

				// Prepares the handler in advance so it can be invoked during unload.
				RuntimeHelpers.PrepareDelegate(handler);
				Push(handler);
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(@lock);
				}
			}
		}

		[PrePrepareMethod]
		[SecurityCritical]
		private void SingletonDomainUnload(object source, EventArgs arguments)
		{
			bool lockTaken = false;

			RuntimeHelpers.PrepareConstrainedRegions();
			try
			{
				RuntimeHelpers.PrepareConstrainedRegions();
				Monitor.Enter(@lock, ref lockTaken);

				foreach (EventHandler current in this)
				{
					current(source, arguments);
				}
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(@lock);
				}
			}
		}
	}
}
