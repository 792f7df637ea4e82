/*
 * Two settings models mapped to JSON through Newtonsoft attributes. Both derive from
 * JsonOperationModelBase<LKnowledgeSettings>. The class marked obsolete by its comment maps an id,
 * one dataset id, a name and an on flag. The current class maps an id, Privader, an endpoint, a
 * key, a recall count, a list of dataset IDs, a source and an on flag. The properties are plain
 * get/set pairs with no validation.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace CyroTra;

//Obsolete
public class LKnowledgeSettingsLegacy:JsonOperationModelBase<LKnowledgeSettings>
{
    private int _id;
    private string _dataset_id;
    private string _name;
    private bool _isOn;
    /// <summary>
    /// The lower-case JSON names are the wire keys. Renaming a property keeps the key, but changing
    /// the attribute string breaks reading existing JSON.
    /// </summary>
    [JsonProperty("id")]
    public int ID
    {
        get { return _id; }
        set { _id = value; }
    }
    [JsonProperty("datasetid")]
    public string DataSetId
    {
        get { return _dataset_id; }
        set { _dataset_id = value; }
    }
    [JsonProperty("name")]
    public string Name
    {
        get { return _name; }
        set { _name = value; }
    }
    [JsonProperty("ison")]
    public bool isOn
    {
        get { return _isOn; }
        set { _isOn = value; }
    }
}

/// <summary>
/// Replaces the single DataSetId of the legacy class with DataSetIDList.
/// </summary>
public class LKnowledgeSettings : JsonOperationModelBase<LKnowledgeSettings>
{
    private int _id;
    private bool _isOn;
    private string _privader;
    private string _apiEndpoint;
    private string _apiKey;
    private int _recallNum;
    /// <summary>
    /// A new instance starts with an empty list rather than null. The setter still accepts any
    /// value.
    /// </summary>
    private List<string> _dataSetIDList = new List<string>();
    private string _source;
    private List<string> _sourceList = new List<string>();

    [JsonProperty("id")]
    public int ID
    {
        get { return _id; }
        set { _id = value; }
    }
    /// <summary>
    /// The key is "privader" as written. Existing JSON uses this exact spelling.
    /// </summary>
    [JsonProperty("privader")]
    public string Privader
    {
        get { return _privader; }
        set { _privader = value; }
    }

    [JsonProperty("apiendpoint")]
    public string ApiEndpoint
    {
        get { return _apiEndpoint; }
        set { _apiEndpoint = value; }
    }
    [JsonProperty("apikey")]
    public string ApiKey
    {
        get { return _apiKey; }
        set { _apiKey = value; }
    }

    /// <summary>
    /// Defaults to 0 when the key is absent from the JSON.
    /// </summary>
    [JsonProperty("recallnum")]
    public int RecallNum
    {
        get { return _recallNum; }
        set { _recallNum = value; }
    }
    [JsonProperty("datasetlist")]
    public List<string> DataSetIDList
    {
        get { return _dataSetIDList; }
        set { _dataSetIDList = value; }
    }
    [JsonProperty("source")]
    public string Source
    {
        get { return _source; }
        set { _source = value; }
    }
    [JsonProperty("ison")]
    public bool isOn
    {
        get { return _isOn; }
        set { _isOn = value; }
    }
}
