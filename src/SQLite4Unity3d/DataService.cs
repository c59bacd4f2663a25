using UnityEngine;
using System.Collections;
using System;
using System.Linq;
using System.IO;
using SQLite4Unity3d;
using SQLite;

namespace SQLite4Unity3d {
public class DataService {
  public SQLiteConnection _connection;

  public DataService(string DatabaseName) {
    bool forceRewrite = false;
    // check if file exists in Application.persistentDataPath
    if(forceRewrite){
      Debug.Log("当前数据库覆盖模式!!!!");
    }
    var filepath = string.Format("{0}/{1}", Application.persistentDataPath, DatabaseName);

	if (!File.Exists(filepath)||forceRewrite) {
      Debug.Log("Database not in Persistent path");
      // if it doesn't ->
      // open StreamingAssets directory and load the db ->

      // then save to Application.persistentDataPath
      #if UNITY_ANDROID
			var loadDb = new WWW("jar:file://" + Application.dataPath + "!/assets/" + DatabaseName);  // this is the path to your StreamingAssets in android
      while (!loadDb.isDone) { }
      // then save to Application.persistentDataPath
      File.WriteAllBytes(filepath, loadDb.bytes);
      #elif UNITY_IOS
			var loadDb = Application.dataPath + "/Raw/" + DatabaseName;  // this is the path to your StreamingAssets in iOS
      // then save to Application.persistentDataPath
      File.Copy(loadDb, filepath);
      #elif UNITY_WP8
			var loadDb = Application.dataPath + "/StreamingAssets/" + DatabaseName;
			// then save to Application.persistentDataPath
			File.Copy(loadDb, filepath);

      #elif UNITY_WINRT
			var loadDb = Application.dataPath + "/StreamingAssets/" + DatabaseName;
      // then save to Application.persistentDataPath
      File.Copy(loadDb, filepath);

      #elif UNITY_STANDALONE_OSX
      var loadDb = Application.dataPath + "/Resources/Data/StreamingAssets/" + DatabaseName;
      // then save to Application.persistentDataPath
      File.Copy(loadDb, filepath);

      #else
      var loadDb = Application.dataPath + "/StreamingAssets/" + DatabaseName;
      // then save to Application.persistentDataPath
      File.Copy(loadDb, filepath);
      #endif

      Debug.Log("Database written");
    }

    var dbPath = filepath;

    //open db connection
    _connection = new SQLiteConnection( dbPath, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create, true);
    Debug.Log("Final PATH: " + dbPath);
  }


  public System.Collections.Generic.IEnumerable<HistoryCategory> GetHistoryCategorys() {

    return _connection.Table<HistoryCategory>().OrderByDescending(c => c.Time);
  }

public System.Collections.Generic.IEnumerable<Filter> GetFilters(){
    return _connection.Table<Filter>();
}

public System.Collections.Generic.IEnumerable<Filter> GetFilters(KeywordTypeEnum type){
    return _connection.Table<Filter>().Where(f => f.KeywordType == type);
}

public void AddFilter(Filter f){
f.CreateTime = getTimeStamp();
	_connection.Insert(f);
}


  /// <summary>
  /// 返回值为添加成功还是未添加成功
  /// </summary>
  public bool HistoryCategoryAddOrUpdate(HistoryCategory c) {
    var hc = _connection.Table<HistoryCategory>().Where(h => h.Name == c.Name).FirstOrDefault();
    if (hc != null)
    {
      hc.Time = getTimeStamp();
      _connection.Update(hc);
      return false;
    }
    c.Time = getTimeStamp();
    _connection.Insert(c);
    return true;
  }
  public void UpdateHistoryCategorySortTime(string name) {
    var hc = _connection.Table<HistoryCategory>().Where(c => c.Name == name).FirstOrDefault();
    if (hc != null)
    {
      hc.Time = getTimeStamp();
      _connection.Update(hc);
    }
  }

  private int getTimeStamp()
  {
    return (int)((DateTime.Now.ToUniversalTime().Ticks - 621355968000000000) / 10000000);
  }

}
}
