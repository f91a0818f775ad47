/*
 * Horizontal shape picker: Init builds one UI cell per entry in Game.shapes, in the same order, so
 * a cell index is also a shape index, then centres the user's current shape. Each frame Update
 * drags or coasts the container, selects the cell nearest this selector's x and snaps to it, while
 * OnCellSwitched refreshes the labels and buttons. forceNavigate, shared by OnUnlockPressed and
 * Update, keeps a selection made in code from being replaced during the snap.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using UnityEngine.Events;

public class ShapeSelector : MonoBehaviour, IDragHandler, IDropHandler, IPointerDownHandler {
  public Text cellNameText;
  public Text priceText;
  public Image cellPrefab;
  public RectTransform container;
  public Sprite lockedIcon;
  Cell[] cells;
  RectTransform rect;
  GridLayoutGroup grid;
  float scrollVelocity;
  bool dragging;
  public Canvas canvas;
  bool forceNavigate;
  Vector2 pressedPos, pressedMouse;

  public int selectedCell { get; set; }

  public class Cell {
    public Image image;
    public Shape shape;
    public GameObject lockIcon;
    Material mat;

    /// <summary>
    /// Only reacts to an unlocked shape; a cell is never relocked here.
    /// </summary>
    public void Update() {
      if (this.shape.unlocked) {
        this.image.sprite = this.shape.prefab.icon;
        this.lockIcon.gameObject.SetActive(false);
      }
    }
  }

  public void Init() {
    rect = GetComponent<RectTransform>();
    grid = container.GetComponent<GridLayoutGroup>();

    BuildCells();

    Game.onRunStart.AddListener(OnPlayPressed);

    MoveTo(Game.userData.currentShape);
  }

  void OnDisable() {
  }

  void BuildCells() {
    List<Shape> shapes = Game.shapes;

    cells = new Cell[shapes.Count];
    for (int i = 0; i < shapes.Count; i++) {
      Shape shape = shapes[i];
      Image image = Instantiate(cellPrefab);
      image.rectTransform.SetParent(this.container);

      Cell c = new Cell() {
        image = image,
        shape = shape,
        lockIcon = image.transform.Find("lock").gameObject
      };

      c.image.sprite = shape.prefab.icon;
      c.lockIcon.SetActive(!shape.unlocked);
      cells[i] = c;
    }
    // Fits every cell plus spacing, e.g. cell width 100, spacing 20 and 5 shapes give 600;
    // ClampContainerMovement depends on this width.
    container.sizeDelta = new Vector2((grid.cellSize.x + grid.spacing.x) * cells.Length, container.sizeDelta.y);

    cellPrefab.gameObject.SetActive(false);
  }

  /// <summary>
  /// Called through Game.onRunStart: the selected shape becomes current only if unlocked, otherwise
  /// the previous one stays, and the game restarts either way.
  /// </summary>
  void OnPlayPressed() {
    Cell cell = GetSelectedCell();
    if (cell.shape.unlocked) {
      Game.SetCurrentShape(Game.shapes[selectedCell]);
    }
    Game.controller.Restart(0);
  }

  public void UpdateCell(int index) {
    Cell cell = cells[index];
    cell.Update();
  }

  /// <summary>
  /// When UnlockShape returns a shape, selection moves to its index and forceNavigate makes Update
  /// snap there rather than reselect by position.
  /// </summary>
  public void OnUnlockPressed() {
    Shape shape = Game.UnlockShape(selectedCell);
    if (shape != null) {
      Game.UI.gameOverScreen.elements.unlockButton.gameObject.SetActive(false);
      selectedCell = shape.index;
      OnCellSwitched(selectedCell);
      forceNavigate = true;
    }
  }

  public void MoveTo(int index) {
    Cell cell = cells[index];
    float to = -cell.image.rectTransform.localPosition.x;
    Vector2 pos = container.anchoredPosition;
    pos.x = to;
    container.anchoredPosition = pos;

    this.selectedCell = index;
    OnCellSwitched(index);
  }

  void Update() {
    Vector2 pos = container.anchoredPosition;

    if (Input.GetMouseButtonUp(0))
      dragging = false;

    if (!dragging) {
      scrollVelocity = Mathf.Lerp(scrollVelocity, 0, Time.deltaTime * 5);
      pos.x += scrollVelocity * 0.5f;
      container.anchoredPosition = ClampContainerMovement(pos);
    }
    else {
      // Maps pointer travel at 100 units per inch: with dpi 200 and the pointer 50 px left of the
      // press point, the container sits 25 units left of its pressed position.
      pos.x = pressedPos.x - 100 * (pressedMouse.x - Input.mousePosition.x) / Screen.dpi;
      // The last frame's displacement becomes the coast velocity, which decays after release while
      // half of it is added to x each frame.
      scrollVelocity = pos.x - container.anchoredPosition.x;
      container.anchoredPosition = ClampContainerMovement(pos);
    }

    float minDist = float.MaxValue;

    // Reselects only while dragging or coasting above 0.1 without a forced navigation; each new
    // nearest cell calls OnCellSwitched, so several switches can happen in one frame.
    if (dragging || (Mathf.Abs(scrollVelocity) > 0.1f && !forceNavigate)) {
      for (int i = 0; i < cells.Length; i++) {
        Cell cell = cells[i];
        float dist = rect.position.x - cell.image.rectTransform.position.x;
        if (minDist > Mathf.Abs(dist)) {
          minDist = Mathf.Abs(dist);
          if (selectedCell != i) {
            selectedCell = i;
            OnCellSwitched(i);
            forceNavigate = false;
          }
        }
      }
    }

    if (!dragging) {
      // Below 1.5 the container eases toward the selected cell; a forced navigation ends once the
      // remaining step is under 1 unit.
      if (Mathf.Abs(scrollVelocity) < 1.5f) {
        pos.x = Mathf.Lerp(pos.x, -cells[selectedCell].image.rectTransform.localPosition.x, Time.deltaTime * 15);

        if (forceNavigate) {
          if (Mathf.Abs(pos.x - container.anchoredPosition.x) < 1f) {
            forceNavigate = false;
          }
        }

        container.anchoredPosition = ClampContainerMovement(pos);
      }
    }
  }

  /// <summary>
  /// Unlock and earn buttons are first set by lock state; if a gift is ready the gift button then
  /// replaces whichever one applies.
  /// </summary>
  void OnCellSwitched(int cellIndex) {
    Cell cell = cells[cellIndex];
    cellNameText.text = cell.shape.prefab.name.ToUpper();
    priceText.text = cell.shape.unlocked ? string.Empty : cell.shape.prefab.cost.ToString();

    bool isLocked = !cell.shape.unlocked;
    Game.UI.gameOverScreen.elements.unlockButton.gameObject.SetActive(isLocked);
    Game.UI.gameOverScreen.elements.earnButton.gameObject.SetActive(!isLocked);
    Game.UI.gameOverScreen.elements.rewardPanel.gameObject.SetActive(false);

    bool gift = Game.IsGiftReady();

    if (isLocked) {
      Image buttonImage = gift ? Game.UI.gameOverScreen.giftButton.image : Game.UI.gameOverScreen.elements.unlockButton.image;
      Game.UI.gameOverScreen.giftButton.gameObject.SetActive(gift);
      Game.UI.gameOverScreen.elements.unlockButton.gameObject.SetActive(!gift);
      Game.UI.gameOverScreen.SetVisibleButton(buttonImage.rectTransform);
    }
    else {
      Image buttonImage = gift ? Game.UI.gameOverScreen.giftButton.image : Game.UI.gameOverScreen.elements.earnButton.image;
      Game.UI.gameOverScreen.giftButton.gameObject.SetActive(gift);
      Game.UI.gameOverScreen.elements.earnButton.gameObject.SetActive(!gift);
      Game.UI.gameOverScreen.SetVisibleButton(buttonImage.rectTransform);
    }
  }

  Cell GetSelectedCell() {
    return cells[selectedCell];
  }

  /// <summary>
  /// Limits x to half the container width minus half a cell so end cells can reach the centre;
  /// width 600 and cell 100 allow -250 to 250.
  /// </summary>
  Vector3 ClampContainerMovement(Vector3 pos) {
    float x = container.sizeDelta.x * 0.5f;
    x -= grid.cellSize.x * 0.5f;
    pos.x = Mathf.Clamp(pos.x, -x, x);
    return pos;
  }

  public void OnDrag(PointerEventData eventData) {
  }

  public void OnPointerDown(PointerEventData eventData) {
    dragging = true;
    pressedPos = container.anchoredPosition;
    pressedMouse = Input.mousePosition;
  }

  public void OnDrop(PointerEventData eventData) {
    dragging = false;
  }
}
