/*
 * Builds and evaluates the cover graph for render sorting. RoomSortingTree keeps one
 * RoomSortingNode per trim and per decorate position, and each node lists the nodes it covers.
 * Room.ResetImageSortingOrder adds nodes with TryAddNode, links them with AddChildNode, calls
 * InitSortingTree, and then calls GetSortingDepth on every node. A node's sortingDepth ends one
 * above its deepest covered node, so covering items get larger sortingOrder values.
 */
using GameClient;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// 排序树中的节点
    /// </summary>
    public class RoomSortingNode
    {
        /// <summary>
        /// 该节点的物件ID
        /// </summary>
        public int ItemID;
        /// <summary>
        /// 该节点是否是自由物件
        /// </summary>
        public bool isTrim;
        /// <summary>
        /// 如果是自由物件，当前节点的内部自由物件对象
        /// </summary>
        public Trim CurGridTrim;
        /// <summary>
        /// 如果不是自由物件，当前节点对应的内部固定装饰物
        /// </summary>
        public DecoratePos CurDecoratePos;
        /// <summary>
        /// 该节点覆盖其他节点的节点列表
        /// </summary>
        public List<RoomSortingNode> coverNodeList;
        /// <summary>
        /// 当前节点的排序深度
        /// </summary>
        public int sortingDepth;
        /// <summary>
        /// 当前排序深度为最终搜索结果
        /// </summary>
        public bool isFinalResult;
        /// <summary>
        /// 搜索终点是否已经被搜索（检查排序图是否有回路出现，因为排序图应为有向无环图，如果发现回路，则向上传递的排序深度0 做最小值假设）
        /// </summary>
        public bool hasSearch;

        /// <summary>
        /// ItemID comes from the trim data, so trims built from the same data share it; the tree
        /// keys nodes by the Trim object, not by this ID.
        /// </summary>
        public RoomSortingNode(Trim trim)
        {
            ItemID = trim.curTrimData.ID;
            isTrim = true;
            CurGridTrim = trim;
            coverNodeList = new List<RoomSortingNode>();
        }
        public RoomSortingNode(DecoratePos decoratePos)
        {
            ItemID = decoratePos.DecoratePosID;
            isTrim = false;
            CurDecoratePos = decoratePos;
            coverNodeList = new List<RoomSortingNode>();
        }

        /// <summary>
        /// 尝试添加一个该节点能覆盖的子节点
        /// </summary>
        /// <param name="childNode"></param>
        public void AddChildNode(RoomSortingNode childNode)
        {
            // Duplicate edges are ignored through a linear scan of coverNodeList, and each new
            // edge is logged.
            if (!coverNodeList.Contains(childNode))
            {
                coverNodeList.Add(childNode);
                Debug.Log(PrintNodeData() + "---覆盖---" + childNode.PrintNodeData());
            }
        }

        /// <summary>
        /// Builds text for the debug log: the item kind and ID, plus the wall type and grid
        /// position for trims.
        /// </summary>
        public string PrintNodeData()
        {
            if (isTrim)
            {
                return "自由" + CurGridTrim.curTrimData.ID.ToString() + "|类型" + CurGridTrim.curWall.wallType.ToString() + "|位置" + CurGridTrim.curTrimInfo.PosX.ToString() + "," + CurGridTrim.curTrimInfo.PosY.ToString();
            }
            else
            {
                return "固定" + CurDecoratePos.DecoratePosID.ToString();
            }
        }


        /// <summary>
        /// 查询排序树
        /// </summary>
        public int GetSortingDepth()
        {
            // Memoised depth-first search: a finished node returns its stored depth at once.
            if (isFinalResult)
            {
                return sortingDepth;
            }
            // Reaching a node that is still being searched means a cycle; that edge counts as
            // depth 0 and an error is logged, so recursion ends instead of looping.
            if (hasSearch)
            {
                Debug.LogError("排序图发现回路");
                return 0;
            }
            // Marked on entry, before the children are visited, so any path that returns to this
            // node is detected.
            hasSearch = true;
            if (coverNodeList.Count == 0)
            {
                sortingDepth = 1;
            }
            else
            {
                // For example, a node covering two leaves of depth 1 and one node of depth 2 gets
                // depth 3.
                int maxResult = 0;
                foreach (var node in coverNodeList)
                {
                    int result = node.GetSortingDepth();
                    if (result > maxResult)
                    {
                        maxResult = result;
                    }
                }
                sortingDepth = maxResult + 1;
            }
            // Set only after all children return, so a node with hasSearch set and isFinalResult
            // unset is on the current search path.
            isFinalResult = true;
            return sortingDepth;
        }
    }

    /// <summary>
    /// Room排序树
    /// </summary>
    public class RoomSortingTree
    {
        /// <summary>
        /// 排序树节点的字典，方便通过物品定位到节点
        /// </summary>
        public Dictionary<Trim, RoomSortingNode> TrimNodeDict;
        /// <summary>
        /// Decorate positions get their own map, so GetNode resolves either kind of item.
        /// </summary>
        public Dictionary<DecoratePos, RoomSortingNode> DecorateNodeDict;
        /// <summary>
        /// 当前树中拥有的所有节点
        /// </summary>
        public List<RoomSortingNode> treeAllNodeList;

        public RoomSortingTree()
        {
            TrimNodeDict = new Dictionary<Trim, RoomSortingNode>();
            DecorateNodeDict = new Dictionary<DecoratePos, RoomSortingNode>();
            treeAllNodeList = new List<RoomSortingNode>();
        }

        /// <summary>
        /// 把某个物件创建为排序树节点
        /// </summary>
        public void TryAddNode(RoomWorldPosGrid worldPosGrid)
        {
            
            // Idempotent per item: a node is created only the first time an item appears, however
            // many cells it covers.
            if (worldPosGrid.isTrim)
            {
                if (TrimNodeDict.ContainsKey(worldPosGrid.CurTrim))
                {
                    return;
                }
                else
                {
                    RoomSortingNode node = new RoomSortingNode(worldPosGrid.CurTrim);
                    TrimNodeDict.Add(worldPosGrid.CurTrim, node);
                    treeAllNodeList.Add(node);
                }
            }
            else
            {
                if (DecorateNodeDict.ContainsKey(worldPosGrid.CurDecoratePos))
                {
                    return;
                }
                else
                {
                    RoomSortingNode node = new RoomSortingNode(worldPosGrid.CurDecoratePos);
                    DecorateNodeDict.Add(worldPosGrid.CurDecoratePos, node);
                    treeAllNodeList.Add(node);
                }
            }
        }

        /// <summary>
        /// Indexer access throws KeyNotFoundException for an item never passed to TryAddNode.
        /// </summary>
        public RoomSortingNode GetNode(Trim curTrim)
        {
            return TrimNodeDict[curTrim];
        }

        public RoomSortingNode GetNode(DecoratePos curDecorate)
        {
            return DecorateNodeDict[curDecorate];
        }


        /// <summary>
        /// 初始化当前的排序树
        /// </summary>
        public void InitSortingTree()
        {
            // Clears the flags GetSortingDepth relies on, and depth -1 marks a node not yet
            // computed; this must run before the depth pass.
            foreach (RoomSortingNode node in treeAllNodeList)
            {
                node.isFinalResult = false;
                node.hasSearch = false;
                node.sortingDepth = -1;
            }
        }
    }
}
