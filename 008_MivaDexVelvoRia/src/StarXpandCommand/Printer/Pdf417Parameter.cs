namespace MivaDex.VelvoRia.StarXpandCommand.Printer
{
    /// <summary>
    /// Pdf417 parameter class.
    /// </summary>
    public class Pdf417Parameter
    {
        /// <summary>
        /// Content string data (within 923 characters)
        /// </summary>
        public string Content { get; private set; }
        /// <summary>
        /// Number of columns (number of virtual columns that store data) specification (3-30)
        /// </summary>
        public int Column { get; private set; } = 3;
        /// <summary>
        /// Number of lines (number of virtual lines that store data) specification (3-90)
        /// </summary>
        public int Line { get; private set; }
        /// <summary>
        /// Module size specification (0.25 mm increments) (3-16)
        /// </summary>
        public int Module { get; private set; } = 3;
        /// <summary>
        /// Height / width magnification expansion of module (3 to 10)
        /// </summary>
        public int Aspect { get; private set; } = 3;
        /// <summary>
        /// Error Correction Level Specification (Ecc0 - Ecc8)
        /// </summary>
        public Pdf417Level Level { get; private set; } = Pdf417Level.Ecc1;

        /// <summary>
        /// Set pdf417 parameter.
        /// </summary>
        public Pdf417Parameter(string content)
        {
            // Only Content is required. Column, Module and Aspect start at 3, Level starts at Ecc1
            // and Line starts at 0. None of the documented ranges is checked in this class.
            this.Content = content;
        }

        /// <summary>
        /// Set number of columns
        /// </summary>
        /// <param name="column">Number of columns (number of virtual columns that store data) specification (3-30)</param>
        public Pdf417Parameter SetColumn(int column)
        {
            this.Column = column;
            return this;
        }
        /// <summary>
        /// Set number of lines
        /// </summary>
        /// <param name="line">Number of lines (number of virtual lines that store data) specification (3-90)</param>
        public Pdf417Parameter SetLine(int line)
        {
            this.Line = line;
            return this;
        }
        /// <summary>
        /// Set module size
        /// </summary>
        /// <param name="module">Module size specification (0.25 mm increments) (3-16)</param>
        public Pdf417Parameter SetModule(int module)
        {
            // Module counts steps of 0.25 mm, so 3 gives 0.75 mm and 16 gives 4 mm.
            this.Module = module;
            return this;
        }
        /// <summary>
        /// Set magnification of module
        /// </summary>
        /// <param name="aspect">Height / width magnification expansion of module (3 to 10)</param>
        public Pdf417Parameter SetAspect(int aspect)
        {
            // Aspect multiplies the module width to give its height, so module 3 (0.75 mm) with
            // aspect 3 gives 2.25 mm.
            this.Aspect = aspect;
            return this;
        }
        /// <summary>
        /// Set error correction level
        /// </summary>
        /// <param name="level">Error Correction Level Specification (Ecc0 - Ecc8)</param>
        public Pdf417Parameter SetLevel(Pdf417Level level)
        {
            this.Level = level;
            return this;
        }
    }
}
