namespace GameLib
{
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;

	/// <summary>
	/// UDP 동기화 컨트롤러
	/// </summary>
        public class NetUDPController : ControllerBase<NET_UDP_CONTROLLER_STATE>	// <--- UDP
	{
		/// <summary> 인스턴스 </summary>
		public static NetUDPController Instance;

		//----------------------------------------------------------------------------

		// Property
		//----------------------------------------------------------------------------
		/// <summary> Chat가 활성화되어있는지 알아낸다 </summary>
		public bool isMainEnabled { get { return mainHandler != null; } }

		/// <summary> Chat 핸들러를 가져온다 </summary>
		public ChatNetHandler mainHandler { get { return chatHandler; } }

		/// <summary>
		/// mainHandler and isMainEnabled read this field, so assigning null here makes STATE_MAIN
		/// add a fresh ChatNetHandler.
		/// </summary>
		public ChatNetHandler chatHandler;		

		/// <summary> PVPStages, PVPLobby </summary>
		public NetUDPHandler subHandler;		// PVP 핸들러

		/// <summary> 대기 모드를 마친다 </summary>
		public bool isChangeComplete = false;

		//----------------------------------------------------------------------------

		/// <summary> Awake </summary>
		private void Awake()
		{
			// 유일성 검사
			if(Instance != null)
			{
				// A second copy removes its whole GameObject before assigning Instance, so the
				// first instance stays the only one.
				DestroyImmediate(this.gameObject);
				return;
			}

			// 인스턴스 설정
			Instance = this;

			// 루트
			if(Instance.transform.parent == null)
			{
				// Only a root object can persist across scene loads; a child stays tied to its
				// parent's lifetime.
				DontDestroyOnLoad(Instance);
			}
		}

		/// <summary> 연결을 위한 상태 전이 </summary>
		public void SetTransition(NET_UDP_CONTROLLER_TRANSITION pTransition)
		{
			// 대기
			isChangeComplete = false;

			// Each transition maps to the state of the same name; any unlisted value leaves the
			// state unchanged while isChangeComplete stays false.
			switch(pTransition)
			{
				case NET_UDP_CONTROLLER_TRANSITION.WAIT:
					SetState(NET_UDP_CONTROLLER_STATE.WAIT);
					break;

				case NET_UDP_CONTROLLER_TRANSITION.MAIN:
					SetState(NET_UDP_CONTROLLER_STATE.MAIN);
					break;

				case NET_UDP_CONTROLLER_TRANSITION.PVP_LOBBY:
					SetState(NET_UDP_CONTROLLER_STATE.PVP_LOBBY);
					break;

				case NET_UDP_CONTROLLER_TRANSITION.PVPSTAGES_INGAME:
					SetState(NET_UDP_CONTROLLER_STATE.PVPSTAGES_INGAME);
					break;

				case NET_UDP_CONTROLLER_TRANSITION.CLUB_INGAME:
					SetState(NET_UDP_CONTROLLER_STATE.CLUB_INGAME);
					break;

				case NET_UDP_CONTROLLER_TRANSITION.BATTLEPARTY_INGAME:
					SetState(NET_UDP_CONTROLLER_STATE.BATTLEPARTY_INGAME);
					break;

				case NET_UDP_CONTROLLER_TRANSITION.WEDDING_INGAME:
					SetState(NET_UDP_CONTROLLER_STATE.WEDDING_INGAME);
					break;
			}
		}

		/// <summary> STATE_WAIT </summary>
		protected IEnumerator STATE_WAIT()
		{
			// 대기 모드를 마친다
			isChangeComplete = true;

			// ChatNetHandler
			ChatNetHandler tHandler = gameObject.GetComponent<ChatNetHandler>();
			// STATE_WAIT removes only chat, PVP lobby and PVP stages handlers found on this
			// object; club, battle party and wedding handlers are not looked up here.
			if(tHandler != null)
			{
				// DestroyImmediate removes the component now rather than at end of frame, so a
				// handler added by the next state in the same frame does not coexist with this
				// one.
				DestroyImmediate(tHandler);
			}

			// PVPLobby_NetHandler
			PVPLobby_NetHandler tLobbyHandler = gameObject.GetComponent<PVPLobby_NetHandler>();
			if(tLobbyHandler != null)
			{
				DestroyImmediate(tLobbyHandler);
			}

			// PVPStages_NetHandler
			PVPStages_NetHandler tStagesHandler = gameObject.GetComponent<PVPStages_NetHandler>();
			if(tStagesHandler != null)
			{
				DestroyImmediate(tStagesHandler);
			}

			// This state finishes at once; isChangeComplete was already set true at its start, so
			// waiting counts as complete immediately.
			yield break;
		}

		/// <summary> STATE_MAIN </summary>
		protected IEnumerator STATE_MAIN()
		{
			// 핸들러
			if(isMainEnabled == false)
			{
				// 통신 간접 핸들러를 추가한다
				chatHandler = gameObject.AddComponent<ChatNetHandler>();

				// 모든 핸들러에게 초기화
				chatHandler.Initialize();
			}

			// 메인 상태까지만 대기
			while(currentState == NET_UDP_CONTROLLER_STATE.MAIN)
			{
				// The flag is set only after at least one frame has passed with the new handler
				// attached, so callers polling isChangeComplete see false for the first frame
				// after SetTransition.
				yield return WaitSecond.EndOfFrame;

				// 대기 모드를 마친다
				isChangeComplete = true;
			}
		}

		/// <summary> STATE_PVP_LOBBY </summary>
		protected IEnumerator STATE_PVP_LOBBY()
		{
			// 핸들러
                            subHandler = gameObject.AddComponent<PVPLobby_NetHandler>().Init();

			// PVP 로비 상태까지만 대기
			while(currentState == NET_UDP_CONTROLLER_STATE.PVP_LOBBY)
			{
				yield return WaitSecond.EndOfFrame;

				// 대기 모드를 마친다
				isChangeComplete = true;
			}

			// 핸들러
			DestroyImmediate(subHandler);
		}

		/// <summary> STATE_PVPSTAGES_INGAME </summary>
		protected IEnumerator STATE_PVPSTAGES_INGAME()
		{
			// 핸들러
                subHandler = gameObject.AddComponent<PVPStages_NetHandler>().Init<PVPStages>();

			// 상태까지만 대기
			while(currentState == NET_UDP_CONTROLLER_STATE.PVPSTAGES_INGAME)
			{
				yield return WaitSecond.EndOfFrame;

				// 대기 모드를 마친다
				isChangeComplete = true;
			}

			// 핸들러
			DestroyImmediate(subHandler);
		}

		/// <summary> STATE_CLUB_INGAME </summary>
		protected IEnumerator STATE_CLUB_INGAME()
		{
			// 핸들러
                subHandler = gameObject.AddComponent<ClubStage_NetHandler>().Init();

			// 상태까지만 대기
			while(currentState == NET_UDP_CONTROLLER_STATE.CLUB_INGAME)
			{
				yield return WaitSecond.EndOfFrame;

				// 대기 모드를 마친다
				isChangeComplete = true;
			}

			// 핸들러
			DestroyImmediate(subHandler);
		}

		/// <summary> STATE_BATTLEPARTY_INGAME </summary>
		protected IEnumerator STATE_BATTLEPARTY_INGAME()
		{
			// 핸들러
                subHandler = gameObject.AddComponent<BattlePary_NetHandler>().Init<BattlePartyStage>();

			// 상태까지만 대기
			while(currentState == NET_UDP_CONTROLLER_STATE.BATTLEPARTY_INGAME)
			{
				yield return WaitSecond.EndOfFrame;

				// 대기 모드를 마친다
				isChangeComplete = true;
			}

			// 핸들러
			DestroyImmediate(subHandler);
		}

		/// <summary> STATE_WEDDING_INGAME </summary>
		protected IEnumerator STATE_WEDDING_INGAME()
		{
			// 핸들러
                subHandler = gameObject.AddComponent<Wedding_NetHandler>().Init<WeddingStage>();

			// 상태까지만 대기
			while(currentState == NET_UDP_CONTROLLER_STATE.WEDDING_INGAME)
			{
				yield return WaitSecond.EndOfFrame;

				// 대기 모드를 마친다
				isChangeComplete = true;
			}

			// 핸들러
			DestroyImmediate(subHandler);
		}

	}
}
