/*
 * Lets the player select a stamp shape, rotate it, drag it over the map grid and press it down,
 * changing layer and tile phase values under the stamp's mask. Each use is recorded in a history
 * list, so UndoMove can replay the last one with the negated value and its recorded rotation. Drag
 * callbacks from the tk2d drag item tint the stamp sprite and lock the tap-to-use while the stamp
 * crosses grid cells. ConvertWorldToGridPosition maps world coordinates to cells, clamped so the
 * mask stays inside the board margins. A fading hint can also mark where a stamp fits.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Animators;
using Assets.Scripts.Controllers.Interface;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Контроллер штампиков;
/// </summary>
public class StampsController : Singleton<StampsController>
{
    /// <summary>
    /// Доступные штампики;
    /// </summary>
    public List<Stamp> Stamps;

    /// <summary>
    /// Текущий штампик;
    /// </summary>
    public Stamp CurrentStamp;

    /// <summary>
    /// Позиция штампика;
    /// </summary>
    public Vector2 StampPosition;

    /// <summary>
    /// История действий;
    /// </summary>
    private List<HistoryItem> _history;

    #region Components
    /// <summary>
    /// Компонент перетаскивания штампика;
    /// </summary>
    [Header("Stamp")]
    public tk2dUIDragItem StampDragItem;

    /// <summary>
    /// Спрайт штампика;
    /// </summary>
    public tk2dSprite StampSprite;

    /// <summary>
    /// Подпись на штампике;
    /// </summary>
    public tk2dTextMesh StampLabel;

    /// <summary>
    /// Подсказка штампика;
    /// </summary>
    public tk2dSprite StampHintSprite;
    #endregion

    #region GameValues
    /// <summary>
    /// Цвет спрайта штампа;
    /// </summary>
    public Color StampColor = Color.black;

    /// <summary>
    /// Блокировать нажатие по кнопке штампика;
    /// </summary>
    private bool _stampClickLocker;

    /// <summary>
    /// Время, когда была нажата кнопка;
    /// </summary>
    private float _stampDownTime;
    #endregion
    #region Events
    /// <summary>
    /// Вызывается при нажатии на кнопку использования штампика;
    /// </summary>
    public event Action<Stamps> UseStampButtonClicked;

    /// <summary>
    /// Вызывается при начале перетаскивания штампика;
    /// </summary>
    public event Action DragStarted;

    /// <summary>
    /// Вызывается при завершении перетаскивания штампика;
    /// </summary>
    public event Action DragEnded;
    #endregion

    #region UnityMethods
    /// <summary>
    /// Инициализация;
    /// </summary>
    private void Start()
    {
        // Drag handlers are attached and the history list is created here, so UseStamp with
        // history saving needs Start to have run.
        StampDragItem.DragStarted += StampDragItem_DragStarted;
        StampDragItem.Drag += StampDragItem_Drag;
        StampDragItem.DragEnded += StampDragItem_DragEnded;
        _history = new List<HistoryItem>();
        StampLabel.gameObject.SetActive(false);
    }
    #endregion

    #region EventHandlers
    /// <summary>
    /// Обрабатывает завершение драга штампа;
    /// </summary>
    private void StampDragItem_DragEnded()
    {
        // After a drag, the sprite returns to StampColor at 0.9 alpha, the same tint SetStamp
        // uses. The click lock is cleared, so the next short tap can use the stamp again.
        var stampColor = StampColor;
        stampColor.a = 0.9f;
        StampSprite.color = stampColor;
        _stampClickLocker = false;
        OnDragEnded();
    }

    /// <summary>
    /// Обрабатывает движение штампа;
    /// </summary>
    private void StampDragItem_Drag(Vector3 oldPos, Vector3 newPos)
    {
        // Any drag step that enters another grid cell locks the click, so releasing after a real
        // move does not also count as a tap. Moves within one cell keep a tap possible.
        // ConvertWorldToGridPosition reads CurrentStamp's mask, so a stamp must be selected while
        // dragging.
        if (ConvertWorldToGridPosition(oldPos) != ConvertWorldToGridPosition(newPos))
        {
            _stampClickLocker = true;
        }

        // Snapping to the grid is handed to the board window controller on every drag step.
        GameBoardWindowController.Instance.AlignStampToGrid();
    }

    /// <summary>
    /// Обрабатывает перетаскивания штампа;
    /// </summary>
    private void StampDragItem_DragStarted()
    {
        // While dragging, the sprite is drawn with StampColor at 0.6 alpha.
        var stampColor = StampColor;
        stampColor.a = 0.6f;
        StampSprite.color = stampColor;
        OnDragStarted();
    }
    #endregion
    #region Methods
    #region Undo
    public bool IsUndoEnabled()
    {
        // The list exists only after Start, so before then undo reports disabled instead of
        // failing.
        return _history != null && _history.Count > 0;
    }
    /// <summary>
    /// Отменяет последнее действие;
    /// </summary>
    public void UndoMove()
    {
        if (!IsUndoEnabled())
        {
            return;
        }

        // The full history is written to the log before each undo.
        PrintHistory();
        HistoryItem item = _history[_history.Count - 1];
        // Remove matches by reference, so this removes exactly the last recorded item.
        _history.Remove(item);
        for (int i = 0; i < Stamps.Count; i++)
        {
            if (Stamps[i].StampType == item.Stamp)
            {
                // The stamp's current rotation is saved and the recorded rotation applied, so the
                // mask matches the one used. The negated value is stamped without recording, then
                // the rotation is restored. An item with Value 2 at rotation 90 is undone by
                // stamping -2 at rotation 90, which raises each layer by 2 and lowers the phase by
                // 2.
                int rot = Stamps[i].Rotation;
                Stamps[i].SetRotation(item.Rotation);
                UseStamp(Stamps[i], -1 * item.Value, item.StampPosition, false);
                Stamps[i].SetRotation(rot);
                // Only the first stamp of the recorded type is used. If no entry has that type,
                // the item is still removed and nothing is reverted.
                break;
            }
        }
    }
    /// <summary>
    /// Выводит историю действий в лог;
    /// </summary>
    public void PrintHistory()
    {
        for (int i = 0; i < _history.Count; i++)
        {
            Debug.Log(_history[i].Stamp + " " + _history[i].StampPosition + " " + _history[i].Value + " " +
                      _history[i].Rotation);
        }
    }
    #endregion

    /// <summary>
    /// Поворачивает штамп влево;
    /// </summary>
    public void RotateLeftStamp()
    {
        for (int i = 0; i < Stamps.Count; i++)
        {
            // Only entries equal to CurrentStamp rotate. This changes the Stamp's rotation, while
            // StampSprite's angle is set from it in SetStamp.
            if (Stamps[i] == CurrentStamp)
            {
                Stamps[i].RotateLeft();
            }

        }
    }

    /// <summary>
    /// Поворачивает штамп вправо;
    /// </summary>
    public void RotateRightStamp()
    {
        for (int i = 0; i < Stamps.Count; i++)
        {
            // Same selection as RotateLeftStamp, turning the other way.
            if (Stamps[i] == CurrentStamp)
            {
                Stamps[i].RotateRight();
            }

        }
    }

    /// <summary>
    /// Выбирает штамп по типу;
    /// </summary>
    /// <param name="stamp"></param>
    public void SetStamp(Stamps stamp)
    {
        for (int i = 0; i < Stamps.Count; i++)
        {
            // The first entry with the requested type becomes current, and the sprite is tinted
            // with StampColor at 0.9 alpha.
            if (Stamps[i].StampType == stamp)
            {
                CurrentStamp = Stamps[i];
                var stampColor = StampColor;
                stampColor.a = 0.9f;
                StampSprite.color = stampColor;
                break;
            }
        }

        // The sprite name is p followed by the enum value plus one, so enum value 0 selects p1.
        // When no entry matches, CurrentStamp keeps its earlier value, which the rotation line
        // below reads.
        StampSprite.SetSprite("p" + (int)(stamp + 1));
        // The z angle is the negated rotation, as in ShowStampHint, so a rotation of 90 turns the
        // sprite 90 degrees clockwise.
        StampSprite.transform.rotation = Quaternion.Euler(StampSprite.transform.rotation.eulerAngles.x,
            StampSprite.transform.rotation.eulerAngles.y, -CurrentStamp.Rotation);
        StampSprite.gameObject.SetActive(true);
        // Each call grows the collider by 2 in x and y, and HideStamp shrinks it by 2. The size
        // only stays stable while SetStamp and HideStamp alternate.
        StampSprite.boxCollider.size += new Vector3(2, 2, 0);
    }

    /// <summary>
    /// Убирает штамп;
    /// </summary>
    public void HideStamp()
    {
        // Clears the selection, hides the sprite and takes back the 2 by 2 growth added by
        // SetStamp.
        CurrentStamp = null;
        StampSprite.gameObject.SetActive(false);
        StampSprite.boxCollider.size -= new Vector3(2, 2, 0);
    }

    /// <summary>
    /// Использует штамп;
    /// </summary>
    /// <param name="value">Значение;</param>
    public void UseStamp(int value)
    {
        // With no stamp selected, the use is ignored.
        if (CurrentStamp)
        {
            UseStamp(CurrentStamp, value, StampPosition);
        }
    }

    /// <summary>
    /// Использует штамп;
    /// </summary>
    /// <param name="value">Значение;</param>
    public void UseStamp(Stamp stamp, int value, Vector2 position, bool saveToHistory = true)
    {
        // A null or destroyed stamp is ignored, and nothing is recorded.
        if (!stamp)
        {
            return;
        }

        AudioController.Play("UseStamp", .7f, 0, 0);
        for (int y = 0; y < stamp.Mask.Length; y++)
        {
            // Every mask row is taken to be as wide as the first.
            for (int x = 0; x < stamp.Mask[0].Length; x++)
            {
                // Only mask cells equal to 1 affect the map.
                if (stamp.Mask[y][x] == 1)
                {
                    // The mask is centred on position: rows start at position.y minus half the
                    // mask height, truncated, and columns likewise. A 3 by 3 mask at (5, 7) on a
                    // board with SizeX 20 covers rows 6 to 8 and columns 4 to 6, so its top left
                    // cell is index 6 * 20 + 4 = 124 in the row-major arrays.
                    MapTile tile =
                        MapController.Instance.MapTiles[
                            (y + (int) (position.y - ((int) (stamp.Mask.Length/2f)))) *
                            MapController.Instance.SizeX +
                            (x + (int) (position.x - ((int) (stamp.Mask[0].Length/2f))))];
                    // The same index is used for MapController.Layers, which falls by value along
                    // with the tile's own Layer.
                    MapController.Instance.Layers[
                        (y + (int)(position.y - ((int)(stamp.Mask.Length / 2f)))) *
                        MapController.Instance.SizeX +
                        (x + (int)(position.x - ((int)(stamp.Mask[0].Length / 2f))))] -= value;
                    tile.Layer -= value;
                    // The phase moves opposite to the layers. A use with value 1 lowers both layer
                    // stores by 1 and raises the phase by 1, and undo passes -1 to reverse all
                    // three.
                    tile.ChangePhase(tile.Phase + value, true, 1.5f);
                }
            }
        }

        // Undo passes false, so reverting a move adds no new history entry.
        if (saveToHistory)
        {
            _history.Add(new HistoryItem
            {
                Stamp = stamp.StampType,
                StampPosition = position,
                Rotation = stamp.Rotation,
                Value = value
            });
        }
    }

    /// <summary>
    /// Показывает подсказку, куда можно поместить штамп;
    /// </summary>
    /// <param name="stamp">Штамп;</param>
    /// <param name="position">Позиция;</param>
    /// <param name="rotation">Поворот;</param>
    public void ShowStampHint(Stamps stamp, Vector2 position, int rotation)
    {
        // The hint starts fully transparent, and the fade handler captures and reuses this same
        // col.
        var col = Color.white;
        col.a = 0;
        StampHintSprite.color = col;
        // The hint is placed at the world x and y of the tile at the given grid cell, keeping its
        // own z.
        var tile = MapController.Instance.GetMapTile((int)position.x, (int)position.y);
        StampHintSprite.transform.localPosition = new Vector3(tile.transform.position.x, tile.transform.position.y,
            StampHintSprite.transform.position.z);
        StampHintSprite.transform.rotation = Quaternion.Euler(0, 0, -rotation);
        StampHintSprite.SetSprite("p" + (int)(stamp + 1));
        StampHintSprite.gameObject.SetActive(true);
        // Each call adds another FloatValueAnimator component to this object.
        FloatValueAnimator fva = gameObject.AddComponent<FloatValueAnimator>();
        fva.FloatValueChanged += f =>
        {
            col.a =f;
            StampHintSprite.color = col;
        };
        fva.Completed += () => { StampHintSprite.gameObject.SetActive(false); };
        // Alpha runs from 0 to 0.8 with ExpoInOut for 2 ping-pong iterations, so the hint fades in
        // and back out once before Completed hides it.
        fva.AnimateValue(0, .8f, 1, GoEaseType.ExpoInOut, 2, GoLoopType.PingPong);
    }
    /// <summary>
    /// Конвертирует позицию на карте в позицию в сетке;
    /// </summary>
    /// <param name="world">Позиция на карте;</param>
    /// <returns>Позиция в сетке;</returns>
    public Vector2 ConvertWorldToGridPosition(Vector3 world)
    {
        // Cells are 0.64 world units wide and counted outward from the board centre. Mathf.Sign
        // returns 1 for 0, so the origin counts as positive.
        float signX = Mathf.Sign(world.x);
        float signY = Mathf.Sign(world.y);

        // With SizeX 20: x = 1.0 gives 9 + 1 = 10, and the positive sign adds 1 for 11. x = -1.0
        // gives 9 - 1 = 8. x = 0 gives 10.
        float gridX = MapController.Instance.SizeX / 2 - 1 + signX * Mathf.FloorToInt(Mathf.Abs(world.x) / 0.64f);
        // Grid y grows opposite to world y. With SizeY 30: y = 1.0 gives 14 - 1 = 13, and y = -1.0
        // gives 14 + 1 = 15, which the negative sign raises to 16.
        float gridY = MapController.Instance.SizeY / 2 - 1 - signY * Mathf.FloorToInt(Mathf.Abs(world.y) / 0.64f);
        if (signX > 0)
        {
            gridX++;
        }
        if (signY < 0)
        {
            gridY++;
        }

        // Clamps keep the mask inside the board. x stays between 1 plus half the mask width and
        // SizeX - 2 minus it, using integer halves, so a mask 3 wide allows 2 to SizeX - 3. These
        // checks read the singleton's CurrentStamp, so a stamp must be selected.
        if (gridX < 1 + (Singleton<StampsController>.Instance.CurrentStamp.Mask[0].Length - 1) / 2)
        {
            gridX = 1 + (Singleton<StampsController>.Instance.CurrentStamp.Mask[0].Length - 1) / 2;
        }
        if (gridX > MapController.Instance.SizeX - 2 - (Singleton<StampsController>.Instance.CurrentStamp.Mask[0].Length - 1) / 2)
        {
            gridX = MapController.Instance.SizeX - 2 - (Singleton<StampsController>.Instance.CurrentStamp.Mask[0].Length - 1) / 2;
        }

        // The vertical margins are wider. y stays between 6 plus half the mask height and SizeY -
        // 7 minus it, so a mask 3 high on SizeY 30 allows 7 to 22.
        if (gridY < 6 + (Singleton<StampsController>.Instance.CurrentStamp.Mask.Length - 1) / 2)
        {
            gridY = 6 + (Singleton<StampsController>.Instance.CurrentStamp.Mask.Length - 1) / 2;
        }
        if (gridY > MapController.Instance.SizeY - 7 - (Singleton<StampsController>.Instance.CurrentStamp.Mask.Length - 1) / 2)
        {
            gridY = MapController.Instance.SizeY - 7 - (Singleton<StampsController>.Instance.CurrentStamp.Mask.Length - 1) / 2;
        }
        return new Vector2((int)gridX, (int)gridY);
    }
    #endregion
    #region EventHandlers
    private void UseStampButton_OnDown()
    {
        // Records the press time for the tap check in UseStampButton_OnClick.
        _stampDownTime = Time.time;
    }
    private void UseStampButton_OnUp()
    {
    }
    private void UseStampButton_OnClick()
    {
        float timeDelta = Time.time - _stampDownTime;
        // A click uses the stamp only when the press lasted at most 0.2 seconds and no drag has
        // crossed a cell since the last drag ended. It reads CurrentStamp, so a stamp must be
        // selected.
        if (!_stampClickLocker && (timeDelta <= 0.2f))
        {
            OnUseStampButtonClicked(CurrentStamp.StampType);
        }
    }
    private void UseStampButton_OnRelease()
    {
    }
    #endregion

    #region Helpers
    /// <summary>
    /// Вызывает событие UseStampButtonClicked;
    /// </summary>
    /// <param name="stamp">Штамп;</param>
    protected virtual void OnUseStampButtonClicked(Stamps stamp)
    {
        // The delegate is copied to a local, so the null check and the call see the same value
        // even if a subscriber leaves in between.
        Action<Stamps> handler = UseStampButtonClicked;
        if (handler != null)
        {
            handler(stamp);
        }
    }

    /// <summary>
    /// Вызывает событие DragStarted;
    /// </summary>
    protected virtual void OnDragStarted()
    {
        Action handler = DragStarted;
        if (handler != null)
        {
            handler();
        }
    }

    /// <summary>
    /// Вызывает событие DragEnded;
    /// </summary>
    protected virtual void OnDragEnded()
    {
        Action handler = DragEnded;
        if (handler != null)
        {
            handler();
        }
    }
    #endregion
    /// <summary>
    /// Описывает действие;
    /// </summary>
    private class HistoryItem
    {
        /// <summary>
        /// Stores the type rather than the Stamp object, so UndoMove looks the stamp up again by
        /// type.
        /// </summary>
        public Stamps Stamp;
        public Vector2 StampPosition;
        /// <summary>
        /// Rotation at the time of use, which UndoMove reapplies.
        /// </summary>
        public int Rotation;
        /// <summary>
        /// Value passed to UseStamp, which undo negates.
        /// </summary>
        public int Value;
    }
}
