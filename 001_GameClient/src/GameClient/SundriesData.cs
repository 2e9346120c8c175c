/*
 * Copies one sundries config row: the goods id, its grid index, an integer cast to the GridArea
 * enum, and an IsGrid flag stored as an int.
 */
namespace GameClient
{
    public class SundriesData
    {
        public int id;
        public int gridIndex;
        public GridArea area;
        public int isGrid;

        public SundriesData(XPlugin.Data.JsonLiteDB.JsonLiteDB.TableReader reader)
        {
            id = reader["GoodsID"].AsInt();
            gridIndex = reader["GridIndex"].AsInt();
            area = (GridArea)reader["GridArea"].AsInt();
            isGrid = reader["IsGrid"].AsInt();
        }
    }
}
