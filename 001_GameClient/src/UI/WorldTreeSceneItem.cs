/*
 * Draws a world tree on a board item from the GameItemInfo of the Item22 found from its parent
 * upward. It shows the tree object for the current level and the fruit objects when collectible,
 * and gives every active child sprite and particle renderer the parent sprite's sorting order.
 * Update redoes this whenever the sorting order, item type or collectible flag differs from the
 * last snapshot. Registered game events either rebuild the tree or play its growth animation.
 */
using System.Collections.Generic;
using DG.Tweening;
using Game;
using GameClient;
using UnityEngine;

namespace UI
{
    public class WorldTreeSceneItem : Singleton<WorldTreeSceneItem>
    {
        public GameObject[] ObjTrees;
        public GameObject[] ObjFruits;
        public GameObject ObjGrow;
        public Animation AnimWorldTreeGrow;
        public Animation AnimWorldTree1234;
        public Animation AnimWorldTree5;
        public SpriteRenderer ParentSR;
        /// <summary>
        /// Both lists are cleared and refilled on each RefreshSort.
        /// </summary>
        List<ParticleSystem> ParList = new List<ParticleSystem>();
        List<SpriteRenderer> SRList = new List<SpriteRenderer>();
        /// <summary>
        /// sorting, Cancollection and curType are snapshots that Update compares with live values
        /// to detect a change.
        /// </summary>
        private int sorting;
        bool Cancollection;

        MergeForestItemType curType;

        GameItemInfo data;

        private void Start()
        {
            RefreshTree();
        }

        public void RefreshTree(ClientEvent c = null, object[] o = null)
        {
            InitTree();
        }

        private void OnEnable()
        {
            GameModule.EventWorldTreeGetExp.Register(PlayAnim);
            MergeForestGameModule.EventOnUpgradeWorldTree.Register(RefreshTree);
            MergeForestGameModule.EventOnWorldTreeMap.Register(RefreshTree);
        }

        private void OnDisable()
        {
            GameModule.EventWorldTreeGetExp.Remove(PlayAnim);
            MergeForestGameModule.EventOnUpgradeWorldTree.Remove(RefreshTree);
            MergeForestGameModule.EventOnWorldTreeMap.Remove(RefreshTree);
        }

        private void Update()
        {
            if (data == null || ParentSR.sortingOrder != sorting || curType != data.Type || data.goodsInfo.CanCollection != Cancollection)
            {
                // GetComponentsInChildren skips inactive objects, so the second RefreshSort also
                // reaches children that RefreshTreeImg has just activated.
                RefreshSort();
                RefreshTreeImg();
                RefreshSort();
            }
        }

        int _level;

        public void InitTree()
        {
            // GetComponentInParent checks the parent itself first and then its ancestors.
            data = transform.parent.GetComponentInParent<Item22>().gameItemInfo;
            // _level is a 1-based index into ObjTrees. For example, a world tree level of 3 gives
            // 4 and shows ObjTrees[3]. Level 0 falls back to the item's own Level.
            _level = Client.Ins.WorldTree.GetWorldTreeLevel() == 0 ? data.Level : Client.Ins.WorldTree.GetWorldTreeLevel() + 1;
            RefreshSort();
            RefreshTreeImg();
            RefreshSort();
        }

        /// <summary>
        /// Plays the growth clip, then after 0.2 s plays AnimWorldTree5 at level 8, otherwise
        /// AnimWorldTree1234.
        /// </summary>
        public void PlayAnim(ClientEvent c = null, object[] o = null)
        {
            AnimWorldTreeGrow.Play();
            Utility.Ins.Delay(() =>
            {
                if (_level == 8)
                {
                    AnimWorldTree5.Play();
                }
                else
                {
                    AnimWorldTree1234.Play();
                }
            }, 0.2f);
        }


        private void RefreshSort()
        {
            ParList.Clear();
            SRList.Clear();
            curType = data.Type;
            Cancollection = data.goodsInfo.CanCollection;
            foreach (ParticleSystem par in GetComponentsInChildren<ParticleSystem>())
            {
                ParList.Add(par);
            }

            foreach (SpriteRenderer sr in GetComponentsInChildren<SpriteRenderer>())
            {
                SRList.Add(sr);
            }

            sorting = ParentSR.sortingOrder;
            foreach (ParticleSystem par in ParList)
            {
                par.GetComponent<Renderer>().sortingOrder = sorting;
            }

            foreach (SpriteRenderer sr in SRList)
            {
                sr.sortingOrder = sorting;
            }
        }

        void RefreshTreeImg()
        {
            // Fruits follow the Cancollection snapshot that RefreshSort has just taken.
            foreach (GameObject obj in ObjFruits)
            {
                obj.SetActive(Cancollection);
            }

            // A withered tree shows only the parent's own sprite. Any other type hides that sprite
            // and enables just ObjTrees[_level - 1], so _level must stay between 1 and
            // ObjTrees.Length.
            if (data.Type == MergeForestItemType.WorldTreeWither)
            {
                transform.parent.GetComponent<SpriteRenderer>().enabled = true;
                foreach (GameObject obj in ObjTrees)
                {
                    obj.SetActive(false);
                }
                ObjGrow.SetActive(false);
            }
            else
            {
                transform.parent.GetComponent<SpriteRenderer>().enabled = false;
                foreach (GameObject obj in ObjTrees)
                {
                    obj.SetActive(false);
                }
                ObjTrees[_level - 1].SetActive(true);
            }
        }
    }
}
