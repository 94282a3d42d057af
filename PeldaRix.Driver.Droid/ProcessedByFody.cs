namespace PeldaRix.Driver.Android_Fody
{
    // This class is primarily used for intellisense support in FodyWeavers.xml. It is not necessary to be fully implemented or functional.
    // If you're having issues with Intellisense not recognizing the configuration of a Weaver, feel free to make changes to this class.
    internal class ProcessedByFody
    {
        /// <summary>
        /// Version strings for the Fody weaver and Realm, used only for intellisense and not read
        /// at runtime.
        /// </summary>
        internal const string FodyVersion = "6.1.0.0";
        internal const string Realm = "4.3.0.0";
    }
}
