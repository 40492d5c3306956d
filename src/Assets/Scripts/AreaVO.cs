/*
 * Area record filled from an Amf3Object, with camelCase keys mapped to fields. Each value is cast
 * directly, so a value of another type throws; levels_library is not filled here.
 */
using Amf;
using System.Collections.Generic;

public class AreaVO : BaseData
{
	public int number;
	public string name;
	public string description;
	public int coin_prize;
	public int cash_prize;
	public int the_value;
	public bool owned;
	public List<LevelVO> levels_library = new List<LevelVO>();

	protected override void fillData(Amf3Object data)
	{
		number = (int)data["number"];
		name = (string)data["name"];
		description = (string)data["description"];
		coin_prize = (int)data["coinPrize"];
		cash_prize =(int)data["cashPrize"];
		the_value =(int)data["value"];
		owned =(bool)data["owned"];
	}
}
