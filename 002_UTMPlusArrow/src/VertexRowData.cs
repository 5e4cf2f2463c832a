/*
 * Holds one vertex row: an integer label, with its coordinates, length and border type kept as
 * text.
 */
using Newtonsoft.Json;
using System.Runtime.CompilerServices;

namespace UTMPlusArrow
{
    public class VertexRowData
    {
        public int Label { get; set; }
        public string X { get; set; }
        public string Y { get; set; }
        public string Length { get; set; }
        public string BorderType { get; set; }
    }
}
