/// <summary>
/// Pairs a popup key with the array of arguments passed along with it.
/// </summary>
internal class PopupParam {
	public string key;
	public object[] data;
	
	public PopupParam(string key, object[] data) {
		this.key = key;
		this.data = data;
	}
}
