/*
 * Reads, writes and deletes player records in the Firebase Realtime Database under
 * PlayerData/<id>, stored as JSON serialized from PlayerData. InitializeFirebase checks
 * dependencies, enables offline persistence, keeps the root synced and then raises
 * OnFirebaseInitialized. Loading and saving are coroutines that wait on the database tasks, and
 * loads report their results through static events. Removal starts the delete without waiting for
 * it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Firebase;
using Firebase.Database;
using Firebase.Extensions;
using UnityEngine.UI;
using TMPro;

public class DatabaseHandler : MonoBehaviour
{
    DatabaseReference mDatabaseRef;

    /// <summary>
    /// Set only after the dependency check succeeds, and never set back to false.
    /// </summary>
    bool isInitialized;

    public bool IsInitialized
    {
        get
        {
            return isInitialized;
        }
    }

    public delegate void PlayerDataFetchedAction(PlayerData data);
    public static event PlayerDataFetchedAction OnPlayerDataFetched;
    public static event PlayerDataFetchedAction OnPlayerDataFetchFailed;

    public delegate void FirebaseInitializedAction();
    public static event FirebaseInitializedAction OnFirebaseInitialized;

    private static DatabaseHandler _instance;
    public static DatabaseHandler instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(DatabaseHandler)) as DatabaseHandler;

                if (_instance == null)
                {
                    GameObject container = new GameObject("_DatabaseHandler");

                    DontDestroyOnLoad(container);

                    _instance = container.AddComponent<DatabaseHandler>();
                }
            }

            return _instance;
        }
    }

    void Awake ()
    {

    }
        
    void Start ()
    {

    }
	
    public void InitializeFirebase()
    {
        // The continuation runs on the Unity thread, so OnFirebaseInitialized subscribers may use
        // the engine.
        FirebaseApp.CheckAndFixDependenciesAsync().ContinueWithOnMainThread(task =>
        {

            var dependencyStatus = task.Result;
            if (dependencyStatus == Firebase.DependencyStatus.Available)
            {
                // Persistence has to be set before other use of the database instance, so it comes
                // before RootReference is read.
                FirebaseDatabase.DefaultInstance.SetPersistenceEnabled(true);

                // Get the root reference of the database
                mDatabaseRef = FirebaseDatabase.DefaultInstance.RootReference;

                // KeepSynced on the root keeps a local copy of the whole database current, so
                // reads can be served from the cache.
                mDatabaseRef.KeepSynced(true);

                isInitialized = true;

                if (OnFirebaseInitialized != null)
                {
                    OnFirebaseInitialized();
                }
            }
            else
            {
                // On failure no event is raised, isInitialized stays false and mDatabaseRef stays
                // null.
                Debug.LogError(
                  string.Format("Could not resolve all Firebase dependencies: {0}", dependencyStatus));
            }
        });
        
    }

    /// <summary>
    /// Ends in one of three ways: OnPlayerDataFetched with the parsed record, OnPlayerDataFetched
    /// with null when nothing is stored under id, or OnPlayerDataFetchFailed with null when the
    /// read faults or is canceled.
    /// </summary>
    public IEnumerator GetPlayerData(string id)
    {
        PlayerData data = null;
        var getTask = FirebaseDatabase.DefaultInstance.GetReference("PlayerData").Child(id).GetValueAsync();

        // Checks once per frame until the task reaches any final state.
        yield return new WaitUntil(() => getTask.IsCompleted || getTask.IsFaulted || getTask.IsCanceled);

        if (getTask.IsCompleted && !getTask.IsFaulted && !getTask.IsCanceled)
        {
            Debug.Log("Loaded player data for: " + id);

            DataSnapshot snapshot = getTask.Result;
            if (snapshot != null && snapshot.Value != null)
            {
                // JsonUtility fills matching public fields. Fields absent from the stored JSON
                // keep their default values.
                data = JsonUtility.FromJson<PlayerData>(snapshot.GetRawJsonValue());
            }
            OnPlayerDataFetched(data);
        }
        else if(getTask.IsFaulted || getTask.IsCanceled)
        {
            OnPlayerDataFetchFailed(null);
        }
    }

    /// <summary>
    /// Writes through mDatabaseRef, so it needs a successful InitializeFirebase first. The whole
    /// record at PlayerData/&lt;id&gt; is replaced, not merged.
    /// </summary>
    public IEnumerator SavePlayerData(PlayerData data, string id)
    {
        string json = JsonUtility.ToJson(data);

        var setTask = mDatabaseRef.Child("PlayerData").Child(id).SetRawJsonValueAsync(json);

        yield return new WaitUntil(() => setTask.IsCompleted || setTask.IsFaulted);

        // IsCompleted is also true on failure, so a faulted or canceled write is logged as failed.
        if (setTask.IsFaulted || setTask.IsCanceled)
        {
            Debug.LogError("Could not save player data to Firebase: " + setTask.Exception);
        }
        else
        {
            Debug.Log("Saved player data to Firebase.");
        }
    }

    internal void RemovePlayerData(string id)
    {
        // Deletes the record at PlayerData/<id> without waiting on the returned task.
        FirebaseDatabase.DefaultInstance.GetReference("PlayerData").Child(id).RemoveValueAsync();
    }
}
