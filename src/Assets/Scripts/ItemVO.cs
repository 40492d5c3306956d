/*
 * Item record filled from an Amf3Object by direct casts.
 */
using Amf;

public class ItemVO : BaseData
{
	public int id;
	public string name;
	public string description;
	public int price;
	public int level;
	public int quantity;

	protected override void fillData(Amf3Object data)
	{
		id = (int)data["id"];
		name = (string)data["name"];
		description = (string)data["description"];
		price =(int)data["price"];
		level =(int)data["level"];
		// A missing quantity leaves the field at its current value, 0 for a new item.
		if(data["quantity"] != null)
		{
			quantity =(int)data["quantity"];
		}
	}
}
