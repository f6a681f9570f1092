/*
 * Lays out the active children of this RectTransform every frame in staggered, honeycomb-like
 * lines. Lines alternate between one cell short and full width, the short ones shifted half a
 * cell, and lines sit half a cell apart vertically. The cell size is the first active child's
 * width plus spacing. The line width is capped by how many cells fit across the screen at this
 * object's scale. GetGridSize returns the size from the most recent layout.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TankMerger
{
    public class NicerGridLayoutGroup : MonoBehaviour
    {
        private float spacing = 10;

        public bool debugToggle = false;

        int lastChildCount = -1;
        Vector2 size = Vector2.zero;

        void Start()
        {
            UpdateLayout();
        }

        void Update()
        {
            int activeChildCount = GetActiveChildren().Count;

            // Setting debugToggle in the Inspector resets lastChildCount and clears itself on the
            // next frame.
            if (debugToggle)
            {
                debugToggle = false;
                lastChildCount = -1;
            }

            UpdateLayout();

            lastChildCount = activeChildCount;
        }

        public Vector2 GetGridSize()
        {
            return size;
        }

        private void UpdateLayout()
        {
            List<Transform> activeChildren = GetActiveChildren();
            int childCount = activeChildren.Count;
            if (childCount == 0)
            {
                return;
            }

            int x = 0;
            int y = 0;

            float cellSize = activeChildren[0].GetComponent<RectTransform>().sizeDelta.x + spacing;

            // Calculates the number of columns and rows needed to fit all the children
            int columnCount = Mathf.RoundToInt(Mathf.Sqrt(childCount));
            // Cells that fit across the screen width after undoing this object's x scale, e.g. a
            // 1080-wide screen at scale 1 with 110-unit cells gives 9.
            int max_width = Mathf.FloorToInt((int)(GameController.GetInstance().GetScreenSize().x / this.transform.localScale.x) / cellSize);
            // From here rowCount holds cells per line and starts near a square: 10 children give
            // 3.
            int rowCount = columnCount;

            if (rowCount > max_width)
            {
                rowCount = max_width;
                columnCount = Mathf.CeilToInt((float)childCount / (float)max_width);
            }

            columnCount = 0;
            int widthCount = 0;
            // Recounts lines by the same rule as the placement loop: even lines end after rowCount
            // - 1 cells, odd ones after rowCount. Looping to childCount - 1 counts only the breaks
            // before the last child, so columnCount ends as that child's line index. E.g. 7
            // children at 3 per line fill lines of 2, 3 and 2 and give 2.
            for (int i = 0; i < childCount - 1; i++)
            {
                widthCount++;
                if ((columnCount % 2 == 0 && widthCount >= rowCount - 1) || widthCount >= rowCount)
                {
                    columnCount++;
                    widthCount = 0;
                }
            }

            // Keeps a short list from widening the grid. The height then spans from the first
            // line's centre to the last, each line half a cell apart.
            rowCount = Mathf.Min(rowCount, childCount);
            // Sets the size of the Grid
            size = new Vector2(rowCount * cellSize, columnCount * cellSize * 0.5f);

            // Loop through all the children and set their position
            for (int i = 0; i < childCount; i++)
            {
                var childRect = activeChildren[i].GetComponent<RectTransform>();

                // A child without a RectTransform is skipped without using a slot.
                if (childRect == null || !childRect.gameObject.activeSelf)
                {
                    continue;
                }
                // Starts at the left edge of a grid centred on the parent, moves one cell per slot
                // and adds half a cell to centre each child. Even lines get another half cell,
                // which centres their shorter run under the full lines.
                float xPos = -(rowCount * (cellSize)) / 2f + x * cellSize;

                if (y % 2 == 0)
                    xPos += cellSize / 2;

                xPos += cellSize / 2;
                float yPos = -(columnCount * cellSize * 0.5f) * 0.5f + y * (cellSize * 0.5f);

                // Sets the position of the child
                childRect.localPosition = new Vector3(xPos, -yPos, 0f);

                x++;
                int temp_row_count = rowCount;
                if (y % 2 == 0)
                    temp_row_count--;
                if (x >= temp_row_count)
                {
                    y++;
                    x = 0;
                }
            }
        }

        /// <summary>
        /// Keeps sibling order and checks only each child's own active flag.
        /// </summary>
        private List<Transform> GetActiveChildren()
        {
            List<Transform> activeChildren = new List<Transform>();
            RectTransform rectTransform = GetComponent<RectTransform>();
            int childCount = rectTransform.childCount;

            for (int i = 0; i < childCount; i++)
            {
                if (rectTransform.GetChild(i).gameObject.activeSelf)
                {
                    activeChildren.Add(rectTransform.GetChild(i));
                }
            }

            return activeChildren;
        }
    }
}
