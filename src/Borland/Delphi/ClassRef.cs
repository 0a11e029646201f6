using System;
using System.Reflection;

namespace Borland.Delphi
{
	/// <summary>
	/// A class reference (Delphi's TClass): the type it stands for, and the reference of its
	/// parent class when the metaclass sets one.
	/// </summary>
	public class ClassRef
	{
		public RuntimeTypeHandle FInstanceTypeHandle;
		public ClassRef FClassParent;
	}

	/// <summary>
	/// TObject's methods for any .NET object or class reference.
	/// </summary>
	public static class TObjectHelper
	{
		const BindingFlags AllMembers = BindingFlags.IgnoreCase | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

		public static void Free(object Self)
		{
			if (Self is IDisposable)
			{
				((IDisposable)Self).Dispose();
			}
		}

		public static ClassRef ClassType(object Self)
		{
			return Of(Self.GetType());
		}

		public static string ClassName(ClassRef Self)
		{
			return ClassInfo(Self).Name;
		}

		public static bool ClassNameIs(ClassRef Self, string Name)
		{
			return string.Compare(ClassName(Self), Name, StringComparison.OrdinalIgnoreCase) == 0;
		}

		/// <summary>
		/// The parent the metaclass was linked to, else a reference to the base type; null above
		/// object.
		/// </summary>
		public static ClassRef ClassParent(ClassRef Self)
		{
			if (Self.FClassParent != null)
			{
				return Self.FClassParent;
			}
			Type parent = ClassInfo(Self).BaseType;
			return parent == null ? null : Of(parent);
		}

		public static Type ClassInfo(ClassRef Self)
		{
			return Type.GetTypeFromHandle(Self.FInstanceTypeHandle);
		}

		public static bool InheritsFrom(ClassRef Self, ClassRef AClass)
		{
			if (AClass == null)
			{
				return false;
			}
			Type type = ClassInfo(Self), ancestor = ClassInfo(AClass);
			return type == ancestor || type.IsSubclassOf(ancestor);
		}

		/// <summary>
		/// The method named AName, ignoring case, or null when the class has none.
		/// </summary>
		public static MemberInfo MethodAddress(ClassRef Self, string AName)
		{
			MemberInfo[] methods = ClassInfo(Self).GetMember(AName, MemberTypes.Method, AllMembers);
			return methods.Length == 0 ? null : methods[0];
		}

		public static string MethodName(ClassRef Self, MemberInfo ACode)
		{
			return ACode == null ? "" : ACode.Name;
		}

		/// <summary>
		/// The value of the field named AName, ignoring case, or null when the object has none.
		/// </summary>
		public static object FieldAddress(object Self, string AName)
		{
			FieldInfo field = Self.GetType().GetField(AName, AllMembers);
			return field == null ? null : field.GetValue(Self);
		}

		/// <summary>
		/// No class here declares a message method, so every message goes to the default
		/// handler, which does nothing.
		/// </summary>
		public static void Dispatch(object Self, ref object Message)
		{
		}

		private static ClassRef Of(Type type)
		{
			ClassRef result = new ClassRef();
			result.FInstanceTypeHandle = type.TypeHandle;
			return result;
		}
	}
}
