/// <summary>
/// Name is set only by the string constructor. Items built from an index and asset keep an empty
/// Name, so ToString returns empty.
/// </summary>
public class RDSItem : rds.RDSObject 
{
	public UnitAsset UnitAsset;
	public ObjectAsset ObjectAsset;
	public int Index;
	public int MinQuantity = 1;
	public int MaxQuantity = 1;
	public string Name = string.Empty;

	public RDSItem(string name)
	{
		Name = name;
	}

	public RDSItem(int index, ObjectAsset objectAsset, int minQty = 1, int maxQty = 1)
	{
		Index = index;
		MinQuantity = minQty;
		MaxQuantity = maxQty;
		ObjectAsset = objectAsset;
	}

	public RDSItem(int index, UnitAsset unitAsset)
	{
		Index = index;
		UnitAsset = unitAsset;
	}

	public override string ToString()
	{
		return Name;
	}
	
}

public class DRDSItem : RDSItem
{
	
	//Dynamic Random Drop System example:
	//The probability is multiplied by the increment each time it is evaluated!!!
	//The percentage will reset to its ORIGINAL probability if the item is obtained!!!
	double originalProbability = 0;
	double increment = 1;
	
	public DRDSItem(string name, double increment = 1) : base(name)
	{
		this.increment = increment;
	}

	/// <summary>
	/// Grows the chance before each evaluation: 0.1 with increment 1.5 gives 0.15, then 0.225. The
	/// base is captured only while it is zero or below, and a hit restores it.
	/// </summary>
	public override void OnRDSPreResultEvaluation(System.EventArgs e) 
	{
		if(originalProbability <= 0)
		{
			originalProbability = this.rdsProbability;
		}
		this.rdsProbability *= increment;
	}

	public override void OnRDSHit(System.EventArgs e) 
	{
		this.rdsProbability = originalProbability;
	}
}
