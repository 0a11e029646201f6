/*
 * Declares shared types that carry no behaviour of their own: a mutable number-parsing state, two
 * signed boolean enums marked as subranges, a package flag enum with a matching bit-set enum, a
 * line-break style, and callback and factory contracts.
 */
namespace Borland.Delphi
{
    using System;
    using System.Reflection;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Auto layout lets the runtime order these fields freely, so the struct cannot be marshalled
    /// to unmanaged code as a fixed layout.
    /// </summary>
    [StructLayout(LayoutKind.Auto)]
    internal struct ParseState
    {
        public int Index;
        public int Len;
        public int Offset;
        public double LDouble;
        public string Buffer;
        public int Digit;
        public double LResult;
    }

    public delegate void _FinalizeHandler();

    [TInt32Subrange(-2147483648, 2147483647, typeof(ByteBool))]
    [TSubrange]
    public enum ByteBool : sbyte
    {
        MinValue = 0,
        /// <summary>
        /// As an sbyte, -1 has all bits set, while MinValue 0 has all bits clear.
        /// </summary>
        MaxValue = -1
    }

    public enum TPackageFlag : byte
    {
        pf_NeverBuild = 0,
        pf_DesignOnly = 1,
        pf_RunOnly = 2,
        pfDuplicateEnable = 3
    }

    [Flags, Serializable]
    [TSetElementType(typeof(TPackageFlag))]
    public enum TPackageFlags : byte
    {
        /// <summary>
        /// Each value is 1 shifted left by the ordinal of the same-named TPackageFlag, so flags
        /// combine by bitwise OR; for example, pf_RunOnly has ordinal 2, giving 1 &lt;&lt; 2 = 4.
        /// </summary>
        pf_NeverBuild = 1,
        pf_DesignOnly = 2,
        pf_RunOnly = 4,
        pfDuplicateEnable = 8
    }

    public enum TTextLineBreakStyle : byte
    {
        tlbsLF,
        tlbsCRLF
    }

    [TSubrange]
    [TInt32Subrange(-2147483648, 2147483647, typeof(WordBool))]
    public enum WordBool : short
    {
        MinValue = 0,
        MaxValue = -1
    }

    public delegate void TVCLFreeNotify(object AInstance);

    public delegate string TVCLGetClassName(Type AType, string ASuggestedName);

    public delegate void TVCLInitLocaleOverride();

    public interface IFreeNotify
    {
        void BeforeFree();
    }

    public interface IProxySystemSupport
    {
        bool GetMethodAddress([TAliasType(typeof(ClassRef))] ClassRef AClass, [In] string AName, out MemberInfo ACode);
    }

    public interface ITextDeviceFactory
    {
        int Close(Text t);
        int Open(Text t, ushort Mode);
    }
}
