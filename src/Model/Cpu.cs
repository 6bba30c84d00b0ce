namespace Configuratore_XC3.Model
{
    /// <summary>
    /// This class describes all the data belonging to the CPU devices
    /// </summary>
    public static class Cpu
    {

        public static string Type { get; set; }
        /// <summary>
        /// Highest node address that DummyUtils.AddItem accepts; valid addresses start at 1.
        /// </summary>
        public static int NumberOfNodes { get; set; }

    }

}
