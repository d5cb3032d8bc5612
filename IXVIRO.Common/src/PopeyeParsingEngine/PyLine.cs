/*
 * Pairs one line of text with a number, as two settable properties.
 */
namespace IXVIRO.Common.PopeyeParsingEngine
{
    public class PyLine
    {
        public PyLine()
        {
        }

        public int Number { get; set; }
        public string Line { get; set; }
    }
}
