/*
 * Builds a SizeX by SizeY grid of MapTile objects under TilesHolder and mirrors them into the
 * MapController singleton's flat arrays MapTiles, HeightMap and Layers. Every array is indexed
 * row-major as i * SizeX + j. Most other methods read these arrays, so GenerateMapGrid has to run
 * first. They shift tile phases, lock or unlock tiles, stamp layers and raise heights, and the
 * heights then set how each tree is shaded.
 */
using UnityEngine;
[ExecuteInEditMode]
public class MapGenerator : MonoBehaviour
{
	[Header("Settings")]
	public Transform TilesHolder;
	public tk2dSpriteCollectionData TileAtlas;
	[Header("MapTiles Settings")]
	public int SizeX;
	public int SizeY;
	[Tooltip("Tile size in pixels.")]
	public int TileSizeX;
	[Tooltip("Tile size in pixels.")]
	public int TileSizeY;
	public int PixelsPerMeter;
	public Phases Phase;
	[Range(0, 1f)]
	public float TreeProbability;

	void OnDrawGizmos ()
	{
		Gizmos.color = Color.red;
		// One tile in world units is its pixel size divided by PixelsPerMeter, so 64 px at 100
		// gives 0.64, and the cube outlines the whole grid around the origin.
		Vector2 Size = new Vector2 (TileSizeX / (float)PixelsPerMeter, TileSizeY / (float)PixelsPerMeter);
		Gizmos.DrawWireCube (Vector3.zero, new Vector3 (SizeX * Size.x, SizeY * Size.y, 0.25f));
	}
	
	public void GenerateMapGrid (Phases phase)
	{
		Vector2 Size = new Vector2 (TileSizeX / (float)PixelsPerMeter, TileSizeY / (float)PixelsPerMeter);
		Singleton<MapController>.Instance.SizeX = SizeX;
		Singleton<MapController>.Instance.SizeY = SizeY;
		// Each call allocates fresh arrays sized to the current grid, and the loop below fills
		// them with the new tiles and zero height and layer.
		Singleton<MapController>.Instance.MapTiles = new MapTile[Singleton<MapController>.Instance.SizeY * Singleton<MapController>.Instance.SizeX];
		Singleton<MapController>.Instance.HeightMap = new int[Singleton<MapController>.Instance.SizeY * Singleton<MapController>.Instance.SizeX];
		Singleton<MapController>.Instance.Layers = new int[Singleton<MapController>.Instance.SizeY * Singleton<MapController>.Instance.SizeX];
		Singleton<MapController>.Instance.EndPhase = phase;
		for (int i = 0; i < SizeY; i++) {
			for (int j = 0; j < SizeX; j++) {
				GameObject Tile = new GameObject ("Tile_" + i + "_" + j);
				Tile.transform.parent = TilesHolder;
				// Centres the grid on the holder and puts row 0 at the top: with SizeX = SizeY = 4
				// and Size = 1, x = j - 1.5 and y = -i + 1.5, giving -1.5 to 1.5 on both axes.
				Tile.transform.localPosition = new Vector3 (j * Size.x - (SizeX * Size.x / 2 - 0.5f * Size.x), -i * Size.y - (-SizeY * Size.y / 2 + 0.5f * Size.y), -1);
				MapTile mapTile = Tile.AddComponent<MapTile> ();
				mapTile.TileAtlas = TileAtlas;
				mapTile.Phase = phase;
				mapTile.Scale = Size;
				Singleton<MapController>.Instance.MapTiles [i * SizeX + j] = mapTile;
				Singleton<MapController>.Instance.HeightMap [i * SizeX + j] = 0;
				Singleton<MapController>.Instance.Layers [i * SizeX + j] = 0;
			}
		}
	}

	public void FinalPhaseUp ()
	{
		// EndPhase stays between First and Eighth, and every tile moves one phase from its own
		// current phase, not to EndPhase.
		if (Singleton<MapController>.Instance.EndPhase < Phases.Eighth) {
			Singleton<MapController>.Instance.EndPhase++;
			foreach (MapTile m in Singleton<MapController>.Instance.MapTiles) {
				m.ChangePhase (m.Phase+1, false, 1.5f);
			}
		}
	}

	public void FinalPhaseDown ()
	{
		if (Singleton<MapController>.Instance.EndPhase > Phases.First) {
			Singleton<MapController>.Instance.EndPhase--;
			foreach (MapTile m in Singleton<MapController>.Instance.MapTiles) {
				m.ChangePhase (m.Phase-1, false, 1.5f);
			}
		}
	}

	public void LockAll ()
	{
		for (int i = 0; i < SizeY; i++) {
			for (int j = 0; j < SizeX; j++) {
				MapTile m = Singleton<MapController>.Instance.MapTiles [i * SizeX + j];
				m.IsLock = true;
			}
		}
	}

	/// <summary>
	/// The stop bounds are exclusive, so Unlock(0, 2, 0, 1) unlocks only tiles 0 and 1 of row 0.
	/// </summary>
	public void Unlock (int startX, int stopX, int startY, int stopY)
	{
		for (int i = startY; i < stopY; i++) {
			for (int j = startX; j < stopX; j++) {
				MapTile m = Singleton<MapController>.Instance.MapTiles [i * SizeX + j];
				m.IsLock = false;
			}
		}
	}

	public void RemoveMapGrid ()
	{
		int cnt = TilesHolder.childCount;
		// Walks backwards because destroying a child shifts the indices of the children after it;
		// the MapController arrays are left as they are.
		for (int i = cnt - 1; i >= 0; i--) {
			DestroyImmediate (TilesHolder.GetChild (i).gameObject);
		}
	}

	public void HideTrees ()
	{
		for (int i = 0; i < Singleton<MapController>.Instance.MapTiles.Length; i++) {
			if (Singleton<MapController>.Instance.MapTiles [i].Tree) {
				Singleton<MapController>.Instance.MapTiles [i].Tree.gameObject.SetActive (false);
			}
		}
	}

	public void ShowTrees ()
	{
		for (int i = 0; i < Singleton<MapController>.Instance.MapTiles.Length; i++) {
			if (Singleton<MapController>.Instance.MapTiles [i].Tree) {
				Singleton<MapController>.Instance.MapTiles [i].Tree.gameObject.SetActive (true);
			}
		}
	}

	public void Refresh ()
	{
		for (int i = 0; i < Singleton<MapController>.Instance.MapTiles.Length; i++) {
			// Skips empty slots and reapplies each tile's current phase with the flag set to true.
			if (Singleton<MapController>.Instance.MapTiles[i]) {
				Singleton<MapController>.Instance.MapTiles[i].ChangePhase (Singleton<MapController>.Instance.MapTiles[i].Phase, true, 1.5f);
			}
		}
	}
	
	public void UseStamp (int value, Object[] selection)
	{
		for (int i = 0; i < selection.Length; i++) {
			MapTile curTile = (selection [i] as GameObject).GetComponent<MapTile> ();
			if (curTile) {
				// The phase moves against the stamp value, so a stamp of +1 raises Layer by one
				// and lowers the phase by one.
				Phases nextPhase = curTile.Phase-value;
				curTile.Layer += value;

				// A linear search finds the tile's slot so Layers stays in step with the tile's
				// own Layer; a tile missing from the array still changes itself.
				int curIndex = -1;
				for (int j = 0; j < Singleton<MapController>.Instance.MapTiles.Length; j++) {
					if (Singleton<MapController>.Instance.MapTiles [j] == curTile) {
						curIndex = j;
						break;
					}
				}
				if (curIndex >= 0) {
					Singleton<MapController>.Instance.Layers [curIndex] += value;
				}
				curTile.ChangePhase (nextPhase, false, 1.5f);
			}
		}
	}

	public void SetHeight (int value, Object[] selection)
	{
		for (int i = 0; i < selection.Length; i++) {
			MapTile curTile = (selection [i] as GameObject).GetComponent<MapTile> ();
			if (curTile) {
				int curIndex = -1;
				for (int j = 0; j < Singleton<MapController>.Instance.MapTiles.Length; j++) {
					if (Singleton<MapController>.Instance.MapTiles [j] == curTile) {
						curIndex = j;
						break;
					}
				}
				if (curIndex >= 0) {
					Singleton<MapController>.Instance.HeightMap [curIndex] += value;
					curTile.Height += value;
					// Height never drops below zero, and the array and the tile are clamped
					// together.
					if (Singleton<MapController>.Instance.HeightMap [curIndex] < 0) {
						Singleton<MapController>.Instance.HeightMap [curIndex] = 0;
						curTile.Height = 0;
					}
					if (curTile.Tree) {
						// Trees on higher tiles draw above lower ones, with a random spread inside
						// one level: height 2 with LevelSpan 10 gives an order from -980 to -971.
						curTile.Tree.TreeSprite.SortingOrder = -1000 + (Singleton<MapController>.Instance.HeightMap [curIndex] * Singleton<MapController>.Instance.LevelSpan + UnityEngine.Random.Range (0, Singleton<MapController>.Instance.LevelSpan));
						// The tree grows by 2.5% per height level, so height 4 gives a scale of
						// 1.1.
						curTile.Tree.TreeSprite.scale = new Vector3 (1f + 0.025f * Singleton<MapController>.Instance.HeightMap [curIndex], 1f + 0.025f * Singleton<MapController>.Instance.HeightMap [curIndex], 1f);
					}
				}
			}
		}
		// Shading depends on the highest tile on the map, so every tree is recomputed after
		// heights change.
		SetShadows ();
	}

	public void SetShadows ()
	{
		int min = int.MaxValue;
		int max = int.MinValue;
		for (int i = 0; i < Singleton<MapController>.Instance.HeightMap.Length; i++) {
			int curValue = Singleton<MapController>.Instance.HeightMap [i];
			if (curValue < min) {
				min = curValue;
			}
			if (curValue > max) {
				max = curValue;
			}
		}
		for (int i = 0; i < Singleton<MapController>.Instance.MapTiles.Length; i++) {
			MapTile curTile = Singleton<MapController>.Instance.MapTiles [i];
			if (curTile.Tree) {
				Tree curTree = curTile.Tree;
				Color color = Color.white;
				// Brightness falls by 0.05 for each level below the highest tile and stops at 0.5:
				// with a maximum of 6, a tile at 2 gives 0.8, and ten or more levels below gives
				// 0.5.
				float value = Mathf.Max (1f - 0.05f * (max - Singleton<MapController>.Instance.HeightMap [i]), 0.5f);
				color.r = value;
				color.g = value;
				color.b = value;
				curTree.TreeSprite.color = color;
			}
		}
	}
}
