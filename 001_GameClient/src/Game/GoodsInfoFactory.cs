/*
 * Maps a MergeForestItemType to the GoodsInfo subclass that holds state for that kind of item, and
 * passes the id through to the chosen constructor. Several enum values share one class: every Crop
 * value yields BasePlantGoodsInfo, and every matching Wither value yields
 * BaseWitheredPlantGoodsInfo. Any type not listed falls to the default branch and gets a plain
 * GoodsInfo.
 */
using UnityEngine;
using XPlugin.Data.Json;
using GameClient;

namespace Game
{
	public class GoodsInfoFactory
	{
		/// <summary>
		/// Returns a new instance on each call. The object holds only the id and field defaults
		/// until InitData or InitProtobuf is called on it.
		/// </summary>
		public static GoodsInfo CreateGoodsInfo(int id, MergeForestItemType type)
		{
			switch (type)
			{
				case MergeForestItemType.FastWorker:
					return new FastWorkManGoodsInfo(id);
				case MergeForestItemType.TreeStump:
				case MergeForestItemType.GuideTreeStump:
				case MergeForestItemType.SeedTreeStump:
					return new TreeStumpGoodsInfo(id);

				case MergeForestItemType.Wood:
					return new WoodBuildGoodsInfo(id);

				case MergeForestItemType.BuildMermaid:
					return new BuildMermaidGoodsInfo(id);
				case MergeForestItemType.StumpMermaid:
					return new StumpMermaidGoodsInfo(id);
				case MergeForestItemType.StumpCinderella:
					return new StumpCinderellaGoodsInfo(id);
				case MergeForestItemType.BuildCinderella:
					return new BuildCinderellaGoodsInfo(id);
				case MergeForestItemType.StumpFrog:
					return new StumpFrogGoodsInfo(id);
				case MergeForestItemType.BuildFrog:
					return new BuildFrogGoodsInfo(id);

				case MergeForestItemType.CropCandy:
				case MergeForestItemType.CropWheat:
				case MergeForestItemType.CropStrawberry:
				case MergeForestItemType.CropCorn:
				case MergeForestItemType.CropTomato:
					return new BasePlantGoodsInfo(id);
				case MergeForestItemType.WitherCandy:
				case MergeForestItemType.WitherWheat:
				case MergeForestItemType.WitherStrawberry:
				case MergeForestItemType.WitherCorn:
				case MergeForestItemType.WitherTomato:
					return new BaseWitheredPlantGoodsInfo(id);

				case MergeForestItemType.PinocchioToken:
				case MergeForestItemType.MermaidToken:
				case MergeForestItemType.CinderellaToken:
					return new HumanTokenGoodsInfo(id);

				case MergeForestItemType.Seed:
				case MergeForestItemType.BoxTreasure:
				case MergeForestItemType.FreeBox:
				case MergeForestItemType.TokenBox:
				case MergeForestItemType.WoodBox:
				case MergeForestItemType.BoxMermaid:
					return new BoxGoodsInfo(id);
				case MergeForestItemType.WorldTree:
					return new Item22GoodsInfo(id);
				case MergeForestItemType.WorldTreeWither:
					return new WitheredWorldTreeGoodsInfo(id);
				// A newly added item type with no case above lands here. It gets the base class,
				// so a type-specific subclass is used only once a case is added for it.
				default:
					return new GoodsInfo(id);
			}

		}
	}
}
