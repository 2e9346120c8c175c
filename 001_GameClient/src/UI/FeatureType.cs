/*
 * Feature kinds in hundreds blocks, with the intro variants at 300–302.
 */
namespace UI
{
    public enum FeatureType
    {
        Announce = 100,
        Preview = 200,
        IntroMain = 300,
        IntroHome = 301,
        IntroAdventure = 302,
    }
}
