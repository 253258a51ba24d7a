namespace LanroLia
{
    class ProductBuildInfo
    {
        public const string AssemblyVersion = "2.7.4482.7103";            // Visible in "File Properties"
        public const string AssemblyCopyright = "Copyright 2020 XXX";     // Visible in "File Properties"
        public const string AssemblyFileVersion = "2.7.4482.7103";        // Visible in "File Properties"
        public const string AssemblyInformationalVersion = "2.7.4482.7103"; // Visible in "File Properties"
        public const string AssemblyTitle = "Management Console";         // Visible in "File Properties"
        public const string AssemblyProduct = "MiveRel VSA";
        public const string AssemblyCompany = "MiveRel Software Inc.";
        public const string AssemblyDescription = "MiveRel Software Inc.";
    }
}
