/*
 * Keeps one group's entities keyed by int and enumerates them through the dictionary's own
 * enumerator. OnInit must run first, since DicEntity is null until then and both GetEnumerator
 * methods rely on it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using BigHead;
using UnityEngine;

public class EntityGroup : MonoBehaviour, IEnumerable, IEnumerable<KeyValuePair<int, IEntity>>
{
    private EntityGroupType groupId;

    private string groupName;
    public Dictionary<int, IEntity> DicEntity { get; private set; }

    public void OnInit(EntityGroupType groupId)
    {
        this.groupId = groupId;
        groupName = groupId.ToString();

        this.DicEntity = new Dictionary<int, IEntity>();
    }

    public void AddEntity(IEntity entity)
    {
    }


    IEnumerator IEnumerable.GetEnumerator()
    {
        return DicEntity.GetEnumerator();
    }

    public IEnumerator<KeyValuePair<int, IEntity>> GetEnumerator()
    {
        return DicEntity.GetEnumerator();
    }
}
