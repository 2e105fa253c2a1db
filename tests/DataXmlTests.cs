// Saving and reading back an exhibition's XML, as DataLoader posts it and DataManager reads it.
using UnityEngine;

public class DataXmlTests {
	[Fact]
	public void AnExhibitionRoundTripsThroughItsXmlAndADtdIsRefused() {
		DataManager.SpaceData d = new DataManager.SpaceData {
			id = "demo", space = "dalleren",
			colors = new[] { new DataManager.ColorData("wall_n", new Color(0.5f, 0.25f, 1, 1)) },
			tour = new[] { new DataManager.TourData { position = new Vector3(1, 2, 3), rotation = Quaternion.Euler(0, 90, 0), comment = "first\nsecond" } },
			art = new[] { new DataManager.ArtData { id = "art1", size = new Vector3(120, 80, 2), spot = true, frame = -1 } }
		};
		// The position has to be written as separate x, y and z elements, in that order.
		string xml = DataManager.SerializeToXmlString(d);
		Assert.Contains("<x>1</x><y>2</y><z>3</z>", xml);

		DataManager.SpaceData back = DataManager.DeSerializeFromXmlString(xml);
		Assert.Equal("demo", back.id);
		Assert.Equal(0.25f, back.colors[0].color.g);
		Assert.Equal(new Vector3(1, 2, 3), back.tour[0].position);
		Assert.True(back.tour[0].rotation == Quaternion.Euler(0, 90, 0));
		// A newline inside a tour comment must survive the round trip unchanged.
		Assert.Equal("first\nsecond", back.tour[0].comment);
		Assert.Equal(new Vector3(120, 80, 2), back.art[0].size);
		Assert.True(back.art[0].spot);

		// A document carrying an internal DTD that declares an entity must be refused rather than
		// have the entity expanded; XmlSerializer reports read failures as
		// InvalidOperationException.
		string dtd = "<?xml version=\"1.0\"?><!DOCTYPE SpaceData [<!ENTITY x \"y\">]><SpaceData><id>&x;</id></SpaceData>";
		Assert.Throws<InvalidOperationException>(() => DataManager.DeSerializeFromXmlString(dtd));
	}
}
