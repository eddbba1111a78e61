/*
 * Six sample scene identifiers: three samples and their inverted variants.
 */
namespace OneP.Samples
{
    public enum SampleScene
    {
        Sample1,
        Sample2,
        Sample3,

        Sample1_Invert,
        Sample2_Invert,
        Sample3_Invert
    }
}
