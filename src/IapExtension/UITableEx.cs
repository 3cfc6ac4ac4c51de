/*
 * Configure stores the items; UpdateTable makes cells only for items past those it already has and
 * resends Configure to every cell; ClearCells destroys the cells so the next update builds them
 * again.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Lays one cell per item under the table, one under another, and sends each cell Configure with
/// its item.
/// </summary>
public class UITableEx : MonoBehaviour
{
    public GameObject cellPrefab;
    public float cellHeight = 100f;

    private List<object> items = new List<object>();
    private readonly List<GameObject> cells = new List<GameObject>();

    public void Configure(List<object> pItems)
    {
        // The list itself is kept, not copied.
        items = pItems;
    }

    public void UpdateTable()
    {
        for (int i = 0; i < items.Count; i++)
        {
            // With 3 cells, 5 items and a height of 100, cells 3 and 4 are made at y -300 and
            // -400.
            if (i == cells.Count)
            {
                GameObject cell = (GameObject)Instantiate(cellPrefab);
                cell.transform.parent = transform;
                cell.transform.localPosition = new Vector3(0f, -cellHeight * i, 0f);
                NGUITools.SetActive(cell, true);
                cells.Add(cell);
            }
            cells[i].SendMessage("Configure", items[i]);
        }
    }

    public void ClearCells()
    {
        foreach (GameObject cell in cells)
        {
            Destroy(cell);
        }
        cells.Clear();
    }
}
