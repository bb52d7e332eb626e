/*
 * Holds a name, GUID and path, set once by the constructor through private setters; afterwards
 * only the public getters expose them.
 */
using System;

internal sealed class DocumentKey
{
	private string name;
	private Guid id;
	private string path;
	public DocumentKey(string name, Guid id, string path)
	{
		this.SetName(name);
		this.SetId(id);
		this.SetPath(path);
	}

	public string GetName()
	{
		return this.name;
	}
	private void SetName(string value)
	{
		this.name = value;
	}
	public Guid GetId()
	{
		return this.id;
	}
	private void SetId(Guid value)
	{
		this.id = value;
	}
	public string GetPath()
	{
		return this.path;
	}
	private void SetPath(string value)
	{
		this.path = value;
	}
}
