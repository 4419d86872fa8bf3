// Stand-in for the host's API: IEC data type classes and the radix an integer is shown in.
namespace _3S.CoDeSys.Core.LanguageModel
{
    public enum TypeClass { Bool, Byte, Word, DWord, LWord, SInt, USInt, Int, UInt, DInt, UDInt, LInt, ULInt }

    public enum DisplayMode { Decimal, Hexadecimal, Binary, Octal }
}
