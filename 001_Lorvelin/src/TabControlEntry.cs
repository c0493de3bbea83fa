/*
 * Pairs a tab button with the panel it shows, tagged by tab type; Serializable lets the pair be
 * edited inside another component's Inspector.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// 左侧对应tab切换的按钮，按钮绑定的事件
/// </summary>
[Serializable]
public class TabControlEntry
{
    public enum ETab { LORVELIN, POWER }

    [SerializeField] private GameObject panel;
    [SerializeField] private Button tabBtn;
    public GameObject Panel { get { return panel; } }
    public Button TabBtn { get { return tabBtn; } }

    public ETab tabType;
}
