namespace Syncfusion.OfficeChart.Implementation.XmlSerialization
{
    /// <summary>One package relationship: the part it points to and its type URI.</summary>
    internal class Relation
    {
        internal Relation(string target, string type)
        {
            Target = target;
            Type = type;
        }

        internal string Target { get; }
        internal string Type { get; }
    }
}
