/*
 * Sub-event that places a character invisibly at a start cell, fades it in, then moves it to a
 * target cell, chaining the base-class helpers in that order.
 */
using System.Collections;
using System.Collections.Generic;
using UI;
using UnityEngine;
using XUI;

namespace GameClient
{
    using XPlugin.Data.JsonLiteDB;
    using TableReader = XPlugin.Data.JsonLiteDB.JsonLiteDB.TableReader;

    public class CharacterFadeInMove : SubEventActionBase
    {

        private Vector3Int pFrom;
        private Vector3Int pTo;
        private int heroId;

        public override IEnumerator DoAction()
        {
            CharacterInit(heroId, pFrom);
            yield return CharacterFade(heroId, FadeType.FadeIn);
            yield return CharacterMove(heroId, pTo);
        }

        public CharacterFadeInMove(TableReader db) : base(db)
        {
            // Param must look like "id|x,y|x,y": "5|1,2|3,4" gives heroId 5, a start of (1,2,0)
            // and a target of (3,4,0), and missing parts make the indexing or int.Parse throw.
            var target = Param.Split("|");
            heroId = int.Parse(target[0]);
            var pf = target[1];
            var pt = target[2];
            var pfd = pf.Split(",");
            var ptd = pt.Split(",");
            pFrom = new Vector3Int(int.Parse(pfd[0]), int.Parse(pfd[1]), 0);
            pTo = new Vector3Int(int.Parse(ptd[0]), int.Parse(ptd[1]), 0);
        }
    }
}
