// The CTOF text serializer: an object graph encoded to text and decoded back.
using System.Collections.Generic;
using Serialization.CTOF;
using Xunit;

public class CtofTests
{
    public enum CtofColour { Red, Green, Blue }

    public class CtofLeaf
    {
        public string label;
        public CtofColour colour;
    }

    public class CtofTag
    {
        public string text;
    }

    public class CtofNode
    {
        public int number;
        public double ratio;
        public CtofColour colour;
        public CtofLeaf leaf;
        public CtofTag tag;
        private int[] values;
        public int[,] grid;
        public List<string> names;
        public Dictionary<string, CtofLeaf> byName;

        public int[] Values { get { return values; } set { values = value; } }
    }

    private static CtofNode Graph()
    {
        CtofLeaf leaf = new CtofLeaf { label = "leaf", colour = CtofColour.Green };
        return new CtofNode
        {
            number = -7, ratio = 0.5, colour = CtofColour.Blue, leaf = leaf, tag = new CtofTag { text = "tag" },
            Values = new[] { 3, 4, 5 }, grid = new[,] { { 1, 2 }, { 3, 4 } }, names = new List<string> { "a", "b" },
            byName = new Dictionary<string, CtofLeaf> { { "first", leaf }, { "none", null } },
        };
    }

    [Fact]
    public void ANestedGraphWithArraysAndADictionaryComesBackEqual()
    {
        string text = new CTOF(Graph()).ToString();
        CtofNode node = (CtofNode)Assert.Single(new CTOF(text).Root);

        Assert.Equal(-7, node.number);
        Assert.Equal(CtofColour.Blue, node.colour);
        Assert.Equal(CtofColour.Green, node.leaf.colour);
        Assert.Equal("tag", node.tag.text);
        Assert.Equal(new[] { 3, 4, 5 }, node.Values);
        Assert.Equal(new[,] { { 1, 2 }, { 3, 4 } }, node.grid);
        Assert.Equal(new[] { "a", "b" }, node.names);
        Assert.Same(node.leaf, node.byName["first"]);
        Assert.Null(node.byName["none"]);
        Assert.Equal(text, new CTOF(node).ToString());
    }

    [Fact]
    public void AnUnknownFieldIsSkippedAndAnObjectOfAnUnknownTypeReadsAsNull()
    {
        string text = new CTOF(Graph()).ToString()
            .Replace("\nnumber:", "\nretired:")
            .Replace("+CtofLeaf\n", "+Gone\n").Replace(".CtofLeaf\n", ".Gone\n");
        CtofNode node = (CtofNode)Assert.Single(new CTOF(text).Root);

        Assert.Equal(0, node.number);
        Assert.Equal(0.5, node.ratio);
        Assert.Null(node.leaf);
        Assert.Null(node.byName["first"]);
        Assert.Equal("tag", node.tag.text);
    }
}
