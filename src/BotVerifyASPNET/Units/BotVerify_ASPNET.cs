/*
 * Declares a static-only class whose static constructor runs the class constructor of
 * Borland.Delphi.Units.System and then calls an empty Initialize hook, next to two byte-backed
 * enums of image formats and key styles.
 */
namespace BotVerifyASPNET.Units
{
    using System.Runtime.CompilerServices;

    public sealed class BotVerifyASPNET
    {
        private static class TypeReferences
        {
            private static TImageType TImageType;
            private static TKeyStyle TKeyStyle;
            private static BotVerify BotVerify;
        }

        static BotVerifyASPNET()
        {
            // Runs that type's class constructor if it has not run yet, so its setup is complete
            // before Initialize.
            RuntimeHelpers.RunClassConstructor(typeof(Borland.Delphi.Units.System).TypeHandle);
            Initialize();
        }

        public static void Initialize()
        {
        }
    }
}

namespace BotVerifyASPNET
{
    public enum TImageType : byte
    {
        jpg,
        gif,
        bmp,
        png,
        swf,
    }

    public enum TKeyStyle : byte
    {
        AlphaNumeric,
        Alpha,
        Numeric,
    }
}
