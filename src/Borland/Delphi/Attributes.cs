using System;

namespace Borland.Delphi
{
	/// <summary>
	/// Names the Delphi unit a type was declared in.
	/// </summary>
	public class TUnitNameAttribute : Attribute
	{
		public string UnitName;

		public TUnitNameAttribute(string UnitName)
		{
			this.UnitName = UnitName;
		}
	}

	/// <summary>
	/// Marks the kind of a Delphi method; 4 is a class (static) method.
	/// </summary>
	public class TMethodAttribute : Attribute
	{
		public uint MethodKind;

		public TMethodAttribute(uint MethodKind)
		{
			this.MethodKind = MethodKind;
		}
	}

	/// <summary>
	/// Names the Delphi alias (such as TClass for ClassRef) a value was declared with.
	/// </summary>
	public class TAliasTypeAttribute : Attribute
	{
		public Type AliasType;

		public TAliasTypeAttribute(Type AliasType)
		{
			this.AliasType = AliasType;
		}
	}

	public class TSubrangeAttribute : Attribute
	{
	}

	public class TInt32SubrangeAttribute : Attribute
	{
		public int MinValue;
		public int MaxValue;
		public Type BaseType;

		public TInt32SubrangeAttribute(int MinValue, int MaxValue, Type BaseType)
		{
			this.MinValue = MinValue;
			this.MaxValue = MaxValue;
			this.BaseType = BaseType;
		}
	}

	/// <summary>
	/// Names the enumeration whose ordinals a set type's bits stand for.
	/// </summary>
	public class TSetElementTypeAttribute : Attribute
	{
		public Type ElementType;

		public TSetElementTypeAttribute(Type ElementType)
		{
			this.ElementType = ElementType;
		}
	}
}
