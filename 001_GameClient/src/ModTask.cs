/*
 * Returns the Count of the page given by Pages.Peek(), or 0 when Pages is empty.
 */
using GameClient;
using System;
using UnityEngine;
using XUI;

public class ModTask : UIMod<ModTask>
{
    public int Count
    {
        get
        {
                if (this.Pages.Count <= 0)
                {
                    return 0;
                }
                return this.Pages.Peek().Count;
        }
    }
}
