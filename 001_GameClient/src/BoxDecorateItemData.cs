/*
 * Plain data holder for an ID, an Exp value and an IsTrim flag.
 */
using UnityEngine;
using XPlugin.Data.JsonLiteDB;

public class BoxDecorateItemData
{
    public int ID;
    public int Exp;
    public bool IsTrim;
}
