/*
 * Declares four runtime exception classes and a file-backed text device, each paired with a nested
 * metaclass that names its instance type and builds new instances. Every class's static
 * constructor first forces the Borland.Delphi.Units.System class constructor to run. Each
 * metaclass's static constructor creates its shared Instance and then runs its owning class's
 * static constructor, so touching either type initializes the unit. FileTextDevice opens a Text
 * record's reader or writer on its file name according to a mode code, closes both on Close, and
 * stores the resulting mode back in the record.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Borland.Delphi
{
	[TUnitName("Borland.Delphi.System")]
	public class EEndOfFile : ERuntimeError
	{
		static EEndOfFile()
		{
			// Running the unit's class constructor here means any use of this exception type
			// initializes the unit before the first instance exists.
			RuntimeHelpers.RunClassConstructor(typeof(Borland.Delphi.Units.System).TypeHandle);
		}

		public EEndOfFile()
		{
		}

		public EEndOfFile(string message)
			: base(message)
		{
		}

		public EEndOfFile(string message, Exception innerException)
			: base(message, innerException)
		{
		}

		[ComVisible(false)]
		[CLSCompliant(false)]
		public class EndOfFileMetaclass : ERuntimeError.RuntimeErrorMetaclass
		{
			/// <summary>
			/// Shared metaclass object, assigned by the static constructor below.
			/// </summary>
			public static EEndOfFile.EndOfFileMetaclass Instance;

			public EndOfFileMetaclass()
			{
				// Links the metaclass to its instance type and to the runtime error metaclass as
				// its class parent.
				this.FInstanceTypeHandle = typeof(EEndOfFile).TypeHandle;
				this.FClassParent = ERuntimeError.RuntimeErrorMetaclass.Prototype;
			}

			static EndOfFileMetaclass()
			{
				// Instance is assigned before the owning class's static constructor runs, so it is
				// already set once that constructor has executed.
				Instance = new EEndOfFile.EndOfFileMetaclass();
				RuntimeHelpers.RunClassConstructor(typeof(EEndOfFile).TypeHandle);
			}

			/// <summary>
			/// Each overload forwards to the matching exception constructor and returns the new
			/// exception typed as object.
			/// </summary>
			public virtual object CreateInstance()
			{
				return new EEndOfFile();
			}

			public virtual object CreateInstance(string message)
			{
				return new EEndOfFile(message);
			}

			public virtual object CreateInstance(string message, Exception innerException)
			{
				return new EEndOfFile(message, innerException);
			}
		}
	}

	[TUnitName("Borland.Delphi.System")]
	public class EDiskFull : ERuntimeError
	{
		static EDiskFull()
		{
			RuntimeHelpers.RunClassConstructor(typeof(Borland.Delphi.Units.System).TypeHandle);
		}

		public EDiskFull()
		{
		}

		public EDiskFull(string message)
			: base(message)
		{
		}

		public EDiskFull(string message, Exception innerException)
			: base(message, innerException)
		{
		}

		[ComVisible(false)]
		[CLSCompliant(false)]
		public class DiskFullMetaclass : ERuntimeError.RuntimeErrorMetaclass
		{
			public static EDiskFull.DiskFullMetaclass Instance;

			public DiskFullMetaclass()
			{
				// Same layout as the end-of-file metaclass: the instance type is EDiskFull and the
				// class parent is the runtime error prototype.
				this.FInstanceTypeHandle = typeof(EDiskFull).TypeHandle;
				this.FClassParent = ERuntimeError.RuntimeErrorMetaclass.Prototype;
			}

			static DiskFullMetaclass()
			{
				Instance = new EDiskFull.DiskFullMetaclass();
				RuntimeHelpers.RunClassConstructor(typeof(EDiskFull).TypeHandle);
			}

			public virtual object CreateInstance()
			{
				return new EDiskFull();
			}

			public virtual object CreateInstance(string message)
			{
				return new EDiskFull(message);
			}

			public virtual object CreateInstance(string message, Exception innerException)
			{
				return new EDiskFull(message, innerException);
			}
		}
	}

	[TUnitName("Borland.Delphi.System")]
	public class EInvalidInput : ERuntimeError
	{
		static EInvalidInput()
		{
			RuntimeHelpers.RunClassConstructor(typeof(Borland.Delphi.Units.System).TypeHandle);
		}

		public EInvalidInput()
		{
		}

		public EInvalidInput(string message)
			: base(message)
		{
		}

		public EInvalidInput(string message, Exception innerException)
			: base(message, innerException)
		{
		}

		[CLSCompliant(false)]
		[ComVisible(false)]
		public class InvalidInputMetaclass : ERuntimeError.RuntimeErrorMetaclass
		{
			public static EInvalidInput.InvalidInputMetaclass Instance;

			public InvalidInputMetaclass()
			{
				this.FInstanceTypeHandle = typeof(EInvalidInput).TypeHandle;
				this.FClassParent = ERuntimeError.RuntimeErrorMetaclass.Prototype;
			}

			static InvalidInputMetaclass()
			{
				Instance = new EInvalidInput.InvalidInputMetaclass();
				RuntimeHelpers.RunClassConstructor(typeof(EInvalidInput).TypeHandle);
			}

			public virtual object CreateInstance()
			{
				return new EInvalidInput();
			}

			public virtual object CreateInstance(string message)
			{
				return new EInvalidInput(message);
			}

			public virtual object CreateInstance(string message, Exception innerException)
			{
				return new EInvalidInput(message, innerException);
			}
		}
	}

	[TUnitName("Borland.Delphi.System")]
	public class EClassDelegatorError : Exception
	{
		static EClassDelegatorError()
		{
			RuntimeHelpers.RunClassConstructor(typeof(Borland.Delphi.Units.System).TypeHandle);
		}

		public EClassDelegatorError()
		{
		}

		public EClassDelegatorError(string message)
			: base(message)
		{
		}

		public EClassDelegatorError(string message, Exception innerException)
			: base(message, innerException)
		{
		}

		[ComVisible(false)]
		[CLSCompliant(false)]
		public class ClassDelegatorErrorMetaclass : ClassRef
		{
			public static EClassDelegatorError.ClassDelegatorErrorMetaclass Instance;

			public ClassDelegatorErrorMetaclass()
			{
				// Unlike the three runtime errors, this exception derives straight from Exception,
				// and its metaclass sets no class parent.
				this.FInstanceTypeHandle = typeof(EClassDelegatorError).TypeHandle;
			}

			static ClassDelegatorErrorMetaclass()
			{
				Instance = new EClassDelegatorError.ClassDelegatorErrorMetaclass();
				RuntimeHelpers.RunClassConstructor(typeof(EClassDelegatorError).TypeHandle);
			}

			public virtual object CreateInstance()
			{
				return new EClassDelegatorError();
			}

			public virtual object CreateInstance(string message)
			{
				return new EClassDelegatorError(message);
			}

			public virtual object CreateInstance(string message, Exception innerException)
			{
				return new EClassDelegatorError(message, innerException);
			}
		}
	}

	internal class FileTextDevice : ITextDeviceFactory
	{
		/// <summary>
		/// The mode codes share their upper bits, and the low two bits distinguish closed (0),
		/// input (1), output (2) and input-output (3).
		/// </summary>
		const ushort FileModeClosed = 0xD7B0;
		const ushort FileModeInput = 0xD7B1;
		const ushort FileModeOutput = 0xD7B2;
		const ushort FileModeInOut = 0xD7B3;

		public int Open(Text t, ushort Mode)
		{
			// Proceeds only when t.Mode minus FileModeInput is at most 2; FileModeInOut gives
			// exactly 2.
			if (t.Mode - FileModeInput <= 2)
			{
				// Input opens a reader with the unit's ANSI encoding, which a byte order mark in
				// the file can override, and drops any writer.
				if (Mode == FileModeInput)
				{
					t.Reader = new StreamReader(t.Filename, Borland.Delphi.Units.System.AnsiEncoding, true);
					t.Writer = null;
				}
				else if ((Mode & FileModeOutput) == FileModeOutput)
				{
					// Output and InOut both pass the mask test (0xD7B3 & 0xD7B2 == 0xD7B2), while
					// Input (0xD7B1) and Closed (0xD7B0) fail it. InOut opens the file for
					// appending, and Output creates or overwrites it.
					t.Writer = new StreamWriter(t.Filename, Mode == FileModeInOut);
					t.Reader = null;
				}
				// The requested mode is stored even when it matched neither branch, as with
				// FileModeClosed.
				t.Mode = Mode;
			}
			// Returns 0 on every path, so a failure to open shows up only as an exception from the
			// stream constructors.
			return 0;
		}

		public int Close(Text t)
		{
			// The cast relies on the reader being a StreamReader, as Open creates it, and closes
			// the file through its underlying stream.
			if (t.Reader != null)
			{
				((StreamReader)t.Reader).BaseStream.Close();
			}
			if (t.Writer != null)
			{
				// Closing the writer flushes buffered text before the file is released.
				t.Writer.Close();
			}
			// Both fields are cleared and the mode is reset, so a later Open sees a closed record.
			t.Reader = null;
			t.Writer = null;
			t.Mode = FileModeClosed;
			return 0;
		}

		public FileTextDevice()
		{
		}

		/// <summary>
		/// This and the following members forward to TObjectHelper; the static ones take the
		/// metaclass as Self in place of an instance.
		/// </summary>
		public void Free()
		{
			TObjectHelper.Free(this);
		}

		[return: TAliasType(typeof(ClassRef))]
		public ClassRef ClassType()
		{
			return TObjectHelper.ClassType(this);
		}

		[TMethod(4u)]
		public static string ClassName(TextDeviceMetaclass Self)
		{
			return TObjectHelper.ClassName(Self);
		}

		[TMethod(4u)]
		public static bool ClassNameIs(TextDeviceMetaclass Self, [In] string Name)
		{
			return TObjectHelper.ClassNameIs(Self, Name);
		}

		[TMethod(4u)]
		[return: TAliasType(typeof(ClassRef))]
		public static ClassRef ClassParent(TextDeviceMetaclass Self)
		{
			return TObjectHelper.ClassParent(Self);
		}

		[TMethod(4u)]
		public static Type ClassInfo(TextDeviceMetaclass Self)
		{
			return TObjectHelper.ClassInfo(Self);
		}

		[TMethod(4u)]
		public static bool InheritsFrom(TextDeviceMetaclass Self, ClassRef AClass)
		{
			return TObjectHelper.InheritsFrom(Self, AClass);
		}

		[TMethod(4u)]
		public static MemberInfo MethodAddress(TextDeviceMetaclass Self, [In] string AName)
		{
			return TObjectHelper.MethodAddress(Self, AName);
		}

		[TMethod(4u)]
		public static string MethodName(TextDeviceMetaclass Self, MemberInfo ACode)
		{
			return TObjectHelper.MethodName(Self, ACode);
		}

		public object FieldAddress([In] string AName)
		{
			return TObjectHelper.FieldAddress(this, AName);
		}

		public void Dispatch(ref object Message)
		{
			TObjectHelper.Dispatch(this, ref Message);
		}

		static FileTextDevice()
		{
			RuntimeHelpers.RunClassConstructor(typeof(Borland.Delphi.Units.System).TypeHandle);
		}

		[ComVisible(false)]
		[CLSCompliant(false)]
		public class TextDeviceMetaclass : ClassRef
		{
			public static FileTextDevice.TextDeviceMetaclass Instance;

			public TextDeviceMetaclass()
			{
				this.FInstanceTypeHandle = typeof(FileTextDevice).TypeHandle;
			}

			static TextDeviceMetaclass()
			{
				// Creates the shared Instance, then runs FileTextDevice's static constructor,
				// which in turn initializes the unit.
				Instance = new FileTextDevice.TextDeviceMetaclass();
				RuntimeHelpers.RunClassConstructor(typeof(FileTextDevice).TypeHandle);
			}

			public virtual object CreateInstance()
			{
				return new FileTextDevice();
			}
		}
	}
}
