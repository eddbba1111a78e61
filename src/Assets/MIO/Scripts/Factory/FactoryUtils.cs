/*
 * Keeps the selected video quality in a static field and saves or loads it in PlayerPrefs as the
 * enum's integer value.
 */
using UnityEngine;

public class FactoryUtils
{
    public enum qualityScelta
    {
        centoquaranta, trecentosesanta, quattro
    };


    public static qualityScelta sceltaAttuale = qualityScelta.centoquaranta;

    private const string saveQuality = "saveQuality";

    public static void saveQualitySelected()
    {
        PlayerPrefs.SetInt(saveQuality, ((int)FactoryUtils.sceltaAttuale));
    }

    /// <summary>
    /// With no saved key GetInt returns 0, which is centoquaranta.
    /// </summary>
    public static void getQualitySelected()
    {
        FactoryUtils.sceltaAttuale = (qualityScelta)PlayerPrefs.GetInt(saveQuality);
    }
}
