/*
 * Numbers sub-currencies in two blocks, 101–111 and 201–207. Every member has an explicit value,
 * so declaration order carries no meaning.
 */
namespace GameClient
{
    public enum SubCurrency
    {
		Grass  = 101,
		Branch = 102,
		SubWood = 103,
		SubStone =104,
		Torch	=105, 
		Snowball= 106,
		Firestone = 107,
		Water   = 108,
		Honey   = 109,	
		Cap     = 110,	
		Scarf   = 111, 


		Charcoal = 201,//材质
		Terrine =  202,//材质
        Acorn  = 203,//松果数量  
        BronzeKey = 204, //青铜钥匙
        MagnifyingLens = 205,//放大镜
        University1 = 206,//学士帽
        University2 = 207,//大学伸缩门
    }
}
