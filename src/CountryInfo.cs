/*
 * A country from the server's country list: its code, its name and its states by code.
 */
using System.Collections.Generic;

public class CountryInfo
{
    public string Code;
    public string Name;
    public Dictionary<string, string> States = new Dictionary<string, string>();
}
