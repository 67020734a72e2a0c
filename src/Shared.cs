using Agilent.SA.Types;

namespace Agilent.SA.Glacier
{
    [System.CodeDom.Compiler.GeneratedCode("Keysight.Ccl.Api.ResXStatusEnumGenerator.CdfResourceStatusEnumGenerator", "5.2.1.2013")]
    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public enum GlacierError
    {
        ///<summary>Error accessing the instrument</summary>
        GLACIER_ERR = 32601,
    }

    /// <summary>Mode and key display options.</summary>
    enum GlacierModes
    {
        modeOnly,       //Show only mode options
        allMode,        //Show all mode options
        fewKeys,        //Show mode and few other options
        allKeys         //Show mode and all other options
    };
}
