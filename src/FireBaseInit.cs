using Firebase;
using Firebase.Messaging;
using System.Collections.Generic;
using UnityEngine;

//Firebase에서 SDK에서 발생하는 문제상황 전체를 총괄적으로 관리해야 하기 때문에 Singleton으로 구현
//인게임으로 들어가는 순간, 더 이상의 LocalNotification은 필요하지 않기 때문에, 게임을 빠져나갈 때까지 한 번도 파괴되지 않도록

//라이브러리 Firebase
//install 프로그램 및 제일 최신 package 다운을 위해 다음 문서 참조.
//https://firebase.google.com/docs/unity/setup?hl=ko#assets-and-setup

public class FireBaseInit : MonoBehaviour {
	#region Singleton
	private static FireBaseInit _instance;
	public static FireBaseInit Instance { get { return _instance; } }
	private void Awake()
	{
		// A second copy, such as one from reloading the intro scene, destroys its whole GameObject
		// and returns before taking over the static instance, so the Firebase handlers are
		// registered only once per session.
		if (_instance != null && this != _instance)
		{
			DestroyImmediate(this.gameObject);
			return;
		}

		_instance = this;
		DontDestroyOnLoad(this);
	}
	#endregion
	
	private void Start()
	{
		//모바일 플랫폼에서 모든 Firebase SDK dependency에 대하여 체크,, 선택적으로 해결
		Firebase.FirebaseApp.CheckAndFixDependenciesAsync().ContinueWith(task => {
			// The continuation may run off the Unity main thread, so nothing here should touch
			// scene objects.
			var dependencyStatus = task.Result;
			// Handlers are registered only when every dependency is available; any other status
			// only logs an error.
			if (dependencyStatus == Firebase.DependencyStatus.Available)
                // 결국 Initialization  모든 초기화 작업임..Background Thread에서 Message를 패치하는 것을 시작..
				InitializeFirebaseMessage();
            
			else
				UnityEngine.Debug.LogError(System.String.Format(
					"Could not resolve all Firebase dependencies: {0}", dependencyStatus));
		});
		//Firebase 초기화...
    }

    private void InitializeFirebaseMessage() {
		//Register to Message event Handler 
		Firebase.Messaging.FirebaseMessaging.MessageReceived += OnMessageReceived;
	   
		//Register to TOKEN event Handler
		Firebase.Messaging.FirebaseMessaging.TokenReceived += OnTokenReceived;
    }

	
	//입력된 Message를 내가 원하는 방식대로 가공하는 부분
	
	public virtual void OnMessageReceived(object sender, Firebase.Messaging.MessageReceivedEventArgs e) {
        //Notification의 경우 사용자가 할당한 ID값인 Key를 기반으로 IDictionary에 저장되어 있음
        //서버에서 설정해준 Notification을 가져오고
        if (e.Message.Notification != null) {
        }
		
        if(e.Message.From.Length > 0) {
        }

        if (e.Message.Link != null) {
        }
      
        if (e.Message.Data.Count > 0) {
			foreach (KeyValuePair<string, string> data in e.Message.Data) {
			}
		}
	}

	public virtual void OnTokenReceived(object sender, Firebase.Messaging.TokenReceivedEventArgs token){
		//초기화 작업을 진행하면서, 서버 정보를 받아왔을 때의 처리 수행
	}
	
	//등록된 Delegate(Firebase 관련 대리인)제거
	public void OnDestroy(){
		// Removing the same methods that were added keeps the static Firebase events from calling
		// into a destroyed object.
		Firebase.Messaging.FirebaseMessaging.MessageReceived -= OnMessageReceived;
		Firebase.Messaging.FirebaseMessaging.TokenReceived -= OnTokenReceived;
	}
}
