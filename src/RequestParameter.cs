/*
 * Wraps a Hashtable of request parameters; SetParameter adds or overwrites a key and returns that
 * same table.
 */
using System.Collections;

public class RequestParameter
{
	private Hashtable parameter;

	public RequestParameter ()
	{
		parameter = new Hashtable ();
	}

	public RequestParameter (Hashtable hash)
	{
		parameter = hash;
	}

	public Hashtable Parameter {
		get{ return parameter; }	
	}

	public Hashtable SetParameter (string key, object value)
	{
		parameter [key] = value;
		return parameter;
	}
}
