/// <summary>
/// Plain holder for a resource's type, display name, current count and maximum count.
/// </summary>
class ResourceItem {
	public string type;
	public int count;
	public int max_count;
	public string name;

	public ResourceItem() {
	}
	
	public ResourceItem(string type, string name, int count, int max_count) {
		this.type = type;
		this.name = name;
		
		this.count = count;
		this.max_count = max_count;
	}
}
