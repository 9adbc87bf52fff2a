using System.Collections.Generic;
using SchLibGenerationTool.Model;

namespace SchLibGenerationTool.Source_Code.Model
{
    /// <summary>
    ///     The pins of a part and how they are laid out.
    /// </summary>
    public class PinsInfo
    {
        public List<Pin> Pins { get; set; }

        public PinLayoutStyles PinLayoutStyle { get; set; }

        public bool UseGroups { get; set; }
    }
}
