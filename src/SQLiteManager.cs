/*
 * Gives the app one shared SQLite connection to its user-profile database in private storage. The
 * first read of Instance builds the manager, whose constructor runs Connect and then
 * CreateDBIfNotExists, so the UserForm table is ensured before GetUsers queries it. Connect builds
 * the file path and, when no file exists there, fetches the packaged copy; when it arrives, the
 * connection (which has already created an empty file) is closed, the received bytes are written to
 * that path and the connection is opened again on them. Errors while opening, creating the table or
 * closing are logged, not thrown.
 */
using System;
using System.Collections.Generic;
using SQLite4Unity3d;
using UnityEngine;
using UniRx;

public class SQLiteManager
{
    protected const string DB_NAME = "lansato.db";

    private SQLiteConnection _connection;
    private string _databaseName;
    private string _databasePath;

    private static SQLiteManager _instance;

    public static SQLiteManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new SQLiteManager();
            }

            return _instance;
        }
    }

    protected SQLiteManager()
    {
        Connect(DB_NAME);
        CreateDBIfNotExists();
    }

    public void Connect (string dbName)
    {
        _databaseName = dbName;
        _databasePath = string.Format("{0}/{1}", Application.persistentDataPath, _databaseName);

        if (!System.IO.File.Exists(_databasePath))
        {
            //Make a web request to for the database in Assets/StreamingAssets. This path will be the "Internet URL" for the platform.

            //Installed on android
            ObservableWWW.GetAndGetBytes("jar:file://" + Application.dataPath + "!/assets/" + _databaseName)
                .Subscribe(bytes =>
               {
                   Close();
                   System.IO.File.WriteAllBytes (_databasePath, bytes);
                   Connect(_databaseName);
                   CreateDBIfNotExists();
               }, ex =>
               {
                   Debug.LogException(ex);
               });
        }

        try
        {
            // The Create flag lets SQLite make the file when it is still absent.
            this._connection = new SQLiteConnection (_databasePath, SQLiteOpenFlags.Create | SQLiteOpenFlags.ReadWrite, storeDateTimeAsTicks: false);
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
        }
    }

    public void CreateDBIfNotExists()
    {
        try
        {
            // Creates the table only when it is missing.
            this._connection.CreateTable<UserForm>();
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
        }
    }

    public void Close()
    {
        try
        {
            this._connection.Close ();
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
        }
    }

    public IEnumerable<UserForm> GetUsers()
    {
        // The returned query runs only when enumerated, so the connection must still be open then.
        return _connection.Table<UserForm>();
    }
}
