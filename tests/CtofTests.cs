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

    /// <summary>
    /// One object covering numbers, an enum, two object references, a private field reached only
    /// through a property, a 2D array, a list and a dictionary.
    /// </summary>
    public class CtofNode
    {
        public int number;
        public double ratio;
        public CtofColour colour;
        public CtofLeaf leaf;
        public CtofTag tag;
        /// <summary>
        /// Private, but exposed through Values. The round trip checks that Values is restored.
        /// </summary>
        private int[] values;
        public int[,] grid;
        public List<string> names;
        public Dictionary<string, CtofLeaf> byName;

        public int[] Values { get { return values; } set { values = value; } }
    }

    public class CtofBase
    {
        public int level;
    }

    public class CtofDerived : CtofBase
    {
        public string name;
    }

    public class CtofMarks
    {
        public char mark;
        public List<char> marks;
    }

    public struct CtofSpot
    {
        public int x;
        public int y;
    }

    public class CtofPath
    {
        public CtofSpot from;
        public CtofSpot to;
    }

    /// <summary>
    /// The same leaf is stored in the leaf field and under "first", so the round trip can check
    /// that this shared reference comes back as one object. "none" maps to null.
    /// </summary>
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
        // Root holds the decoded top-level objects. Assert.Single fails unless there is exactly
        // one, and returns it.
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
        // Encoding the decoded graph again gives exactly the first text, so encoding the same
        // graph is repeatable.
        Assert.Equal(text, new CTOF(node).ToString());
    }

    [Fact]
    public void AnUnknownFieldIsSkippedAndAnObjectOfAnUnknownTypeReadsAsNull()
    {
        // Renames the field written after a newline as "number:" to a name CtofNode lacks. Both
        // spellings of the leaf's type marker are changed to a type that does not exist.
        string text = new CTOF(Graph()).ToString()
            .Replace("\nnumber:", "\nretired:")
            .Replace("+CtofLeaf\n", "+Gone\n").Replace(".CtofLeaf\n", ".Gone\n");
        CtofNode node = (CtofNode)Assert.Single(new CTOF(text).Root);

        // The unknown field is skipped, so number keeps its default 0. Both references to the
        // shared leaf read as null, while the other fields still come back.
        Assert.Equal(0, node.number);
        Assert.Equal(0.5, node.ratio);
        Assert.Null(node.leaf);
        Assert.Null(node.byName["first"]);
        Assert.Equal("tag", node.tag.text);
    }

    [Fact]
    public void ThePublicFieldsOfABaseClassComeBack()
    {
        string text = new CTOF(new CtofDerived { level = 3, name = "d" }).ToString();
        CtofDerived back = (CtofDerived)Assert.Single(new CTOF(text).Root);

        Assert.Equal(3, back.level);
        Assert.Equal("d", back.name);
    }

    [Fact]
    public void AStringWithLineBreaksComesBackWhole()
    {
        string text = new CTOF(new CtofTag { text = "first line\nsecond line" }).ToString();
        CtofTag back = (CtofTag)Assert.Single(new CTOF(text).Root);

        Assert.Equal("first line\nsecond line", back.text);
    }

    [Fact]
    public void CharsThatAreMarksOfTheFormatComeBack()
    {
        // The characters used here are ones the test's name calls marks of the format, in a field
        // and in a list.
        string text = new CTOF(new CtofMarks { mark = 'N', marks = new List<char> { '"', ',', 'O' } }).ToString();
        CtofMarks back = (CtofMarks)Assert.Single(new CTOF(text).Root);

        Assert.Equal('N', back.mark);
        Assert.Equal(new[] { '"', ',', 'O' }, back.marks);
    }

    [Fact]
    public void ANotANumberComesBack()
    {
        string text = new CTOF(new CtofNode { ratio = double.NaN }).ToString();
        CtofNode back = (CtofNode)Assert.Single(new CTOF(text).Root);

        // NaN never equals itself, so the check uses IsNaN instead of Assert.Equal.
        Assert.True(double.IsNaN(back.ratio));
    }

    [Fact]
    public void StructFieldsComeBackWithTheirValues()
    {
        // Struct fields are stored by value. The values are checked on both the from and to
        // fields.
        string text = new CTOF(new CtofPath { from = new CtofSpot { x = 1, y = 2 }, to = new CtofSpot { x = 3, y = 4 } }).ToString();
        CtofPath back = (CtofPath)Assert.Single(new CTOF(text).Root);

        Assert.Equal(2, back.from.y);
        Assert.Equal(3, back.to.x);
    }
}
