using System.Collections.Generic;
using Assets.Scripts.Animators;
using Assets.Scripts.Controllers.Common;
using UnityEngine;

/// <summary>
/// Per-level map state: tile grid, win rules, move, undo and hint counters, progress, and the
/// looping tree sway.
/// </summary>
public class MapController : Singleton<MapController>
{
    public tk2dSpriteCollectionData TilesAtlas;
    /// <summary>
    /// Szerokość mapy.
    /// </summary>
    public int SizeX;
    /// <summary>
    /// Wysokość mapy.
    /// </summary>
    public int SizeY;
    /// <summary>
    /// Sezon, który musi się pojawić na mapie aby wygrać poziom.
    /// </summary>
    public Phases EndPhase;
    /// <summary>
    /// Liczba ruchów wymaganych do wykonania na mapie.
    /// </summary>
    [Tooltip("Liczba ruchów wymaganych do wykonania na mapie.")]
    public int Moves;

    /// <summary>
    /// Liczba możliwych cofnięć ruchu.
    /// </summary>
    [Tooltip("Liczba możliwych cofnięć ruchu.")]
    public int Undos;
    /// <summary>
    /// Czy na mapie dostępna jest opcja pomocy; tylko wtedy licznik pomocy jest wczytywany w Awake.
    /// </summary>
    [Tooltip("Czy na mapie dostępna jest opcja pomocy.")]
    public bool HelpEnabled;
    /// <summary>
    /// Bieżąca wartość licznika pomocy, wczytywana z klucza "HelpCounterLevel" plus indeks poziomu;
    /// domyślnie HelpCounter.
    /// </summary>
    public int HelpCounterValue;
    public int HelpStampUsageCounterValue;
    [Tooltip("Po ilu restartach pojawia się pomoc.")]
    public int HelpCounter = 3;
    [Tooltip("Liczba koniecznych użyć pędzla na restart.")]
    public int HelpStampUsageCounter = 2;
    /// <summary>
    /// Czy na mapie dozwolona jest rotacja pędzla.
    /// </summary>
    [Tooltip("Czy na mapie dozwolona jest rotacja pędzla.")]
    public bool RotateEnabled = true;
    /// <summary>
    /// Wartość procentowa progu wygranej na mapie.
    /// </summary>
    [Range(0, 1), Tooltip("Wartość procentowa progu wygranej na mapie.")]
    public float WinCondition;
    /// <summary>
    /// Liczba drzew do zmieniena na początku każdego restartu.
    /// </summary>
    public int TreesToChangeAtStart;
    /// <summary>
    /// Dostępne pędzle.
    /// </summary>
    public List<Stamps> Stamps;
    /// <summary>
    /// Kolekcja użytych pędzli, przechowywana jako Vector4.
    /// </summary>
    public List<Vector4> UsedStamps;
    /// <summary>
    /// Transform z kafelkami.
    /// </summary>
    public Transform TilesHolder;
    /// <summary>
    /// Tablica z kafelkami mapy.
    /// </summary>
    public MapTile[] MapTiles;
    /// <summary>
    /// Wysokość poszczególnego kafelka.
    /// </summary>
    public int[] HeightMap;
    public int[] Layers;
    /// <summary>
    /// Liczba poziomów w danym świecie.
    /// </summary>
    public int LevelSpan = 10;

    private void Awake()
    {
        if(HelpEnabled)
        {
            // Klucz zależy od indeksu poziomu, więc każdy poziom ma własny licznik, np.
            // "HelpCounterLevel7".
            HelpCounterValue = PlayerPrefsController.Instance.GetInt("HelpCounterLevel" + ScenesController.Instance.CurrentLevelIndex, HelpCounter);
        }
    }

    /// <summary>
    /// Initialization method called frist.
    /// </summary>
    private void Start()
    {
        // Pelna rotacja
        FloatValueAnimator rotationAnimator = gameObject.AddComponent<FloatValueAnimator>();
        
        // Wykryj liczbę drzew przy pierwszym uruchomieniu
        for (int i = 0; i < MapTiles.Length; ++i)
        {
            MapTile mapTile = MapTiles[i];

            // Liczone są tylko odblokowane kafelki z drzewem na warstwie innej niż 0; ten sam
            // warunek stosuje GetMapProgress, więc obie liczby są porównywalne. Wartość z
            // Inspectora jest powiększana, nie zerowana.
            if(mapTile && !mapTile.IsLock && mapTile.Tree && mapTile.Layer != 0)
            {
                TreesToChangeAtStart++;
            }
        }

        rotationAnimator.FloatValueChanged += (value) =>
        {
            for (int i = 0; i < MapTiles.Length; ++i)
            {
                MapTile mapTile = MapTiles[i];

                if (mapTile && mapTile.Tree)
                {
                    // Value oscillates from -1 to 1, so each tree swings by ±RotateAngle around
                    // InitRotation and shifts by ±Move, keeping its own z.
                    mapTile.Tree.transform.localRotation = Quaternion.Euler(0f, 0f, mapTile.Tree.InitRotation + value * mapTile.Tree.RotateAngle);
                    mapTile.Tree.transform.localPosition = new Vector3(value * mapTile.Tree.Move.x, value * mapTile.Tree.Move.y, mapTile.Tree.transform.localPosition.z);
                }
            }
        };

        // Loop count -1 with PingPong makes the 7.5 s sway run indefinitely back and forth.
        rotationAnimator.AnimateValue(-1.0f, 1f, 7.5f, GoEaseType.SineInOut, -1, GoLoopType.PingPong);
    }

    /// <summary>
    /// Zwraca obiekt typu LevelMapTile przechowywany na wemach mapy.
    /// </summary>
    /// <param name="x"> Koordynat x. </param>
    /// <param name="y"> Koordynat y. </param>
    /// <returns></returns>
    public MapTile GetMapTile(int x, int y)
    {
        // Row-major index with no bounds check; e.g. SizeX 5, (2, 3) gives 17.
        return MapTiles[y * SizeX + x];
    }

    public float GetMapProgress()
    {
        int treeCounter = 0;

        for (int i = 0; i < MapTiles.Length; ++i)
        {
            MapTile mapTile = MapTiles[i];

            if (mapTile && !mapTile.IsLock && mapTile.Tree && mapTile.Layer != 0)
            {
                treeCounter++;
            }
        }

        // Fraction of starting trees already changed, from 0 to 1; e.g. 8 at start and 2 left
        // gives 0.75. Returns 0 when there were no trees or more remain than at start.
        return TreesToChangeAtStart > 0 ? (treeCounter > TreesToChangeAtStart ? 0 : 1 - ((float)treeCounter / TreesToChangeAtStart)) : 0;
    }
}
