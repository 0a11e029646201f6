using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Borland.Delphi
{
	/// <summary>
	/// Base of the runtime's I/O errors; its metaclass is the parent that theirs point at.
	/// </summary>
	[TUnitName("Borland.Delphi.System")]
	public class ERuntimeError : Exception
	{
		static ERuntimeError()
		{
			RuntimeHelpers.RunClassConstructor(typeof(Borland.Delphi.Units.System).TypeHandle);
		}

		public ERuntimeError()
		{
		}

		public ERuntimeError(string message)
			: base(message)
		{
		}

		public ERuntimeError(string message, Exception innerException)
			: base(message, innerException)
		{
		}

		[ComVisible(false)]
		[CLSCompliant(false)]
		public class RuntimeErrorMetaclass : ClassRef
		{
			public static ERuntimeError.RuntimeErrorMetaclass Prototype;

			public RuntimeErrorMetaclass()
			{
				this.FInstanceTypeHandle = typeof(ERuntimeError).TypeHandle;
			}

			/// <summary>
			/// Prototype is set before the exception's class constructor runs.
			/// </summary>
			static RuntimeErrorMetaclass()
			{
				Prototype = new ERuntimeError.RuntimeErrorMetaclass();
				RuntimeHelpers.RunClassConstructor(typeof(ERuntimeError).TypeHandle);
			}
		}
	}
}
