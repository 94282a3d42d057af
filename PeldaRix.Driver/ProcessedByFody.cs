/*
 * Holds two internal string constants with version text for Fody and Realm.
 */
namespace PeldaRix.Driver_Fody
{
    class ProcessedByFody
    {
        internal const string FodyVersion = "6.1.0.0";

internal const string Realm = "4.3.0.0";
    }
}
