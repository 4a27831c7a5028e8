using System;
using System.Collections.Generic;
using System.IO;
using EvroLia.Geometry;
using EvroLia.Serialization;
using Xunit;

namespace Tests.EvroLia;

public enum ShelfKind { Wood, Metal }

[XmlSerializable("TestShelf")]
public class TestShelf
{
    [XmlAttribute] public string Label;
    [XmlAttribute] public ShelfKind Kind;
    [XmlAttribute] public bool Full;
    [XmlAttribute] public char Mark;
}

[XmlSerializable("TestLibrary")]
public class TestLibrary
{
    [XmlAttribute] public string Name;
    [XmlAttribute] public int Year;
    [XmlAttribute] public IntParallelogram Area;
    [XmlElement] public TestShelf Main;
    [XmlElementList] public List<TestShelf> Shelves;
    [XmlReference] public TestShelf Favourite;
    [XmlReferenceList] public List<TestShelf> Picks;
}

[XmlSerializable("TestRack")]
public class TestRack
{
    [XmlElementList] public TestShelf[] Slots;
    [XmlReferenceList] public TestShelf[] Picks;
}

public class SerializationTests
{
    [Fact]
    public void ObjectGraphRoundTripsThroughXmlFile()
    {
        var s0 = new TestShelf { Label = "left", Kind = ShelfKind.Wood, Full = true, Mark = 'x' };
        var s1 = new TestShelf { Label = "right", Kind = ShelfKind.Metal, Full = false, Mark = 'y' };
        var s2 = new TestShelf { Label = "top", Kind = ShelfKind.Metal, Full = true, Mark = 'z' };
        var library = new TestLibrary
        {
            Name = "Städtische <Bücherei> & Co",
            Year = 1999,
            Area = new IntParallelogram(0, 0, 10, 0, 0, 5),
            Main = new TestShelf { Label = "main", Kind = ShelfKind.Wood, Mark = 'm' },
            Shelves = new List<TestShelf> { s0, s1, s2 },
            Favourite = s1,
            Picks = new List<TestShelf> { s2, s0 },
        };

        string file = Path.Combine(Path.GetTempPath(), "evrolia-graph-" + Guid.NewGuid() + ".xml");
        try
        {
            XmlStore.ToFile(file, library);
            var read = (TestLibrary)XmlStore.FromFile(file, typeof(TestLibrary));

            Assert.Equal(library.Name, read.Name);
            Assert.Equal(1999, read.Year);
            Assert.Equal(library.Area.ToString(), read.Area.ToString());
            Assert.Equal("main", read.Main.Label);
            Assert.Equal(new[] { "left", "right", "top" }, read.Shelves.ConvertAll(s => s.Label));
            Assert.Equal(new[] { ShelfKind.Wood, ShelfKind.Metal, ShelfKind.Metal }, read.Shelves.ConvertAll(s => s.Kind).ToArray());
            Assert.Equal(new[] { true, false, true }, read.Shelves.ConvertAll(s => s.Full));
            Assert.Equal(new[] { 'x', 'y', 'z' }, read.Shelves.ConvertAll(s => s.Mark));
            // references point at the very objects read in the list
            Assert.Same(read.Shelves[1], read.Favourite);
            Assert.Same(read.Shelves[2], read.Picks[0]);
            Assert.Same(read.Shelves[0], read.Picks[1]);
        }
        finally
        {
            File.Delete(file);
        }
    }

    [Fact]
    public void NullAttributeAndNullListItemsAreLeftOut()
    {
        var s0 = new TestShelf { Label = null, Mark = 'x' };
        var library = new TestLibrary
        {
            Name = null,
            Shelves = new List<TestShelf> { s0, null },
            Picks = new List<TestShelf> { null, s0 },
        };

        var read = (TestLibrary)XmlStore.FromString(XmlStore.ToString(library), typeof(TestLibrary));

        Assert.Null(read.Name);
        Assert.Null(Assert.Single(read.Shelves).Label);
        Assert.Null(read.Picks[0]);
        Assert.Same(read.Shelves[0], read.Picks[1]);
    }

    [Fact]
    public void ArrayListMembersAreReadBack()
    {
        var s0 = new TestShelf { Label = "left", Mark = 'x' };
        var s1 = new TestShelf { Label = "right", Mark = 'y' };
        var rack = new TestRack { Slots = new[] { s0, s1 }, Picks = new[] { s1 } };

        var read = (TestRack)XmlStore.FromString(XmlStore.ToString(rack), typeof(TestRack));

        Assert.Equal(new[] { "left", "right" }, Array.ConvertAll(read.Slots, s => s.Label));
        Assert.Same(read.Slots[1], Assert.Single(read.Picks));
    }

    [Fact]
    public void UnknownMemberElementIsRefused()
    {
        XmlStore.RegisterType(typeof(TestLibrary));
        string xml = "<?xml version=\"1.0\"?><TestLibrary Name=\"n\"><Cellar /></TestLibrary>";
        Assert.Throws<SerializationException>(() => XmlStore.FromString(xml, typeof(TestLibrary)));
    }

    [Fact]
    public void TextInsideAnElementListIsRefused()
    {
        XmlStore.RegisterType(typeof(TestLibrary));
        string xml = "<?xml version=\"1.0\"?><TestLibrary><Shelves>loose text</Shelves></TestLibrary>";
        Assert.Throws<SerializationException>(() => XmlStore.FromString(xml, typeof(TestLibrary)));
    }

    [Fact]
    public void ReferenceToMissingIdentifierFailsAfterLoading()
    {
        XmlStore.RegisterType(typeof(TestLibrary));
        string xml = "<?xml version=\"1.0\"?><TestLibrary Favourite=\"7\" />";
        Assert.Throws<SerializationException>(() => XmlStore.FromString(xml, typeof(TestLibrary)));
    }
}
