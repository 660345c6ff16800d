using System.Collections.Generic;

namespace UsabilityStudio.ServiceClasses
{
    public class CodecFilter
    {
        /// <summary>
        /// Lower-case parts of the names of the compressors that write the XVID streams AviFile
        /// creates.
        /// </summary>
        public List<string> SupportedCodecs { get; } = new List<string> { "xvid", "ffdshow" };
    }
}
