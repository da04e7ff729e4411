/*
 * Loads buff, item and artifact definitions from XML resources through XmlLoader. Each file is
 * deserialized into a list-wrapper class whose names match the XmlRoot and XmlElement attributes.
 * Each wrapper converts its entries into the matching database type with a Select, so the load
 * methods return lists ready for the databases. The public fields and parameterless constructors
 * match what XmlSerializer needs, and field names are the XML element names.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

public class XmlManager
{
	private const string CHARACTER_DATA_PATH = "Data/CharacterData";
	private const string SKILL_DATA_PATH = "Data/SkillData";
	private const string ITEM_DATA_PATH = "Data/ItemData";
	private const string BUFF_DATA_PATH = "Data/BuffData";
	private const string ARTIFACT_DATA_PATH = "Data/ArtifactData";

	public class XmlBuffData
	{
		public int Id;
		public string Name;
		public string Icon;
		public string Description;
		public string GraphicPath;
		public string Class;

		public XmlBuffData()
		{
			
		}

		public BuffDatabase.BuffData GetBuffData()
		{
			return new BuffDatabase.BuffData( Id, Name, Icon, Description, GraphicPath, Class );
		}
	}

	/// <summary>
	/// Root element BuffDataList; each child BuffData element becomes one XmlBuffData.
	/// </summary>
	[XmlRoot( "BuffDataList" )]
	public class XmlBuffDataList
	{
		/// <summary>
		/// XmlElement on a list reads repeated elements directly under the root, with no wrapping
		/// container element.
		/// </summary>
		[XmlElement( "BuffData" )]
		public List<XmlBuffData> buffDataList;

		public XmlBuffDataList()
		{
			
		}

		public List<BuffDatabase.BuffData> GetBuffDataList()
		{
			return buffDataList.Select( x => x.GetBuffData() ).ToList<BuffDatabase.BuffData>();
		}
	}


	public class XmlItemData
	{
		public int Id;
		public string Name;
		public string Icon;
		public string Slot;
		public string Description;
		public string Requirement;
		public string ItemType;
		public string Class;
		public string Parameter;

		public XmlItemData()
		{
			
		}

		public ItemDatabase.ItemData GetItemData()
		{
			return new ItemDatabase.ItemData( Id, Name, Icon, Slot, Description, Requirement, ItemType, Class, Parameter );
		}
	}

	[XmlRoot( "ItemDataList" )]
	public class XmlItemDataList
	{
		[XmlElement( "ItemData" )]
		public List<XmlItemData> itemDataList;

		public XmlItemDataList()
		{
			
		}

		public List<ItemDatabase.ItemData> GetItemDataList()
		{
			return itemDataList.Select( x => x.GetItemData() ).ToList<ItemDatabase.ItemData>();
		}
	}

	/// <summary>
	/// Holds repeated ArtifactDataPart elements plus Group and Bonus; GetArtifactData converts the
	/// parts first, then builds the artifact from all three.
	/// </summary>
	public class XmlArtifactData
	{
		[XmlElement( "ArtifactDataPart" )]
		public List<XmlArtifactDataPart> artifactDataPartList;
		public string Group;
		public string Bonus;

		public XmlArtifactData()
		{
			
		}

		public ArtifactDatabase.ArtifactData GetArtifactData()
		{
			List<ArtifactDatabase.ArtifactDataPart> part = artifactDataPartList.Select( x => x.part() ).ToList<ArtifactDatabase.ArtifactDataPart>();
			return new ArtifactDatabase.ArtifactData( Group, Bonus, part );
		}
	}

	public class XmlArtifactDataPart
	{
		/// <summary>
		/// Id is a string here, unlike the int Id of buff and item entries, and is passed on
		/// unparsed.
		/// </summary>
		public string Id;
		public string Name;
		public string Icon;
		public string Status;
		public string Class;
		public string Parameter;

		public XmlArtifactDataPart()
		{
			
		}

		public ArtifactDatabase.ArtifactDataPart part()
		{
			return new ArtifactDatabase.ArtifactDataPart( Id, Name, Icon, Status, Class, Parameter );
		}
	}

	[XmlRoot( "ArtifactDataList" )]
	public class XmlArtifactDataList
	{
		[XmlElement( "ArtifactData" )]
		public List<XmlArtifactData> artifactDataList;

		public XmlArtifactDataList()
		{
			
		}

		public List<ArtifactDatabase.ArtifactData> GetArtifactDataList()
		{
			return artifactDataList.Select( x => x.GetArtifactData() ).ToList<ArtifactDatabase.ArtifactData>();
		}
	}

	/// <summary>
	/// Each Load method deserializes its wrapper from a constant resource path, then converts it to
	/// database entries.
	/// </summary>
	public static List<BuffDatabase.BuffData> LoadBuffDataList()
	{
		XmlBuffDataList imsi_BuffDataList = XmlLoader.LoadXmlAsObject<XmlBuffDataList>( BUFF_DATA_PATH );
		return imsi_BuffDataList.GetBuffDataList();
	}

	public static List<ItemDatabase.ItemData> LoadItemDataList()
	{
		XmlItemDataList imsi_ItemDataList = XmlLoader.LoadXmlAsObject<XmlItemDataList>( ITEM_DATA_PATH );
		return imsi_ItemDataList.GetItemDataList();
	}

	public static List<ArtifactDatabase.ArtifactData> LoadArtifactDataList()
	{
		XmlArtifactDataList imsi_ArtifactDataList = XmlLoader.LoadXmlAsObject<XmlArtifactDataList>( ARTIFACT_DATA_PATH );
		return imsi_ArtifactDataList.GetArtifactDataList();
	}
}
