/*
 * Loads a dungeon's WallTileData asset and picks weighted random props for it. InitProps loads the
 * asset by id through GetWallTileData, which also stores it as the current dungeonType, and builds
 * name and chance pairs in the same order as that asset's props list. GeneratePropsBaseArea rolls
 * on those pairs and uses the rolled index into dungeonType's props list, so InitProps must run
 * first and both lists must come from the same asset. The id lookups read dungeonType and return
 * null when no prop has the requested id.
 */
using System.Collections.Generic;
using Galretix.Framework.Util;
using UnityEngine;

public class PropsManager : Singleton<PropsManager>
{
	public class CustomProps
	{
		int id;
		Vector2 pos;

		public CustomProps(int id, Vector2 pos)
		{
			this.id = id;
			this.pos = pos;
		}

		public int GetId()
		{
			return id;
		}

		public Vector2 GetPos()
		{
			return pos;
		}
	}

	WallTileData dungeonType;

	List<KeyValuePair<string, float>> propsTileDic = new List<KeyValuePair<string, float>>();
	int propsTotalPercetage;

	void Awake()
	{
		base.Awake ();
	}

	public void InitProps(int id)
	{
		propsTileDic = new List<KeyValuePair<string, float>>();
		List<WallTileData.Props> proplist = GetWallTileData (id).propsList;

		for (int i = 0; i < proplist.Count; i++) {
			propsTotalPercetage += proplist [i].chance;
			propsTileDic.Add (new KeyValuePair<string, float>
				(proplist [i].name, proplist[i].chance));
		}
	}

	/// <summary>
	/// Rerolls recursively until a prop fits the wall flag and the area. If no prop can fit, this
	/// returns null.
	/// </summary>
	public WallTileData.Props GeneratePropsBaseArea(Vector2 area, bool onWall)
	{
		List<WallTileData.Props> proplist = dungeonType.propsList;
		// Checking first that some prop fits gives the reroll below a possible match; without this
		// check, an area that nothing fits would make the recursion repeat indefinitely.
		if (!proplist.Exists (props => Fits (props, area, onWall))) {
			return null;
		}
		// The rolled index is used directly in proplist, which lines up because propsTileDic was
		// filled in propsList order.
		int core = DiceRoll.Dice (propsTileDic);

		if (!Fits (proplist [core], area, onWall)) {
			return GeneratePropsBaseArea (area, onWall);
		}
		return proplist[core];
	}

	bool Fits(WallTileData.Props props, Vector2 area, bool onWall)
	{
		// A prop fits when its wall flag matches and both unit-size dimensions fit, e.g. area
		// (2,1) takes a 2x1 or 1x1 prop but not a 1x2.
		return props.onWall == onWall && area.x >= props.unitSize.x && area.y >= props.unitSize.y;
	}

	public WallTileData.Props GetPropsData(int id)
	{
		List<WallTileData.Props> proplist = dungeonType.propsList;
		for (int i = 0; i < proplist.Count; i++) {
			if (proplist [i].id == id) {
				return proplist [i];
			}
		}
		return null;
	}

	public int ShowWallPropsPercetage()
	{
		return dungeonType.wallPropsPercetage;
	}

	public WallTileData GetWallTileData(int id)
	{
		dungeonType = Resources.Load<WallTileData> ("Data/Environments/Dungeon" + id);
		return dungeonType;
	}

	public string GetPropsPath(int id)
	{
		List<WallTileData.Props> proplist = dungeonType.propsList;
		for (int i = 0; i < proplist.Count; i++) {
			if (proplist [i].id == id) {
				// The path is the asset's prop folder string followed directly by the prop's name.
				return dungeonType.propPath + proplist [i].name;
			}
		}
		return null;
	}
}
