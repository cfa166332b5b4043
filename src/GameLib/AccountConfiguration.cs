/*
 * Keeps one lazily created account record that is restored from player preferences under a fixed
 * key and written back whole whenever a setter or helper runs. Instance and RequestInit reach
 * Load, which deserializes the stored record or falls back to a fresh empty one. Each property
 * setter, Clear and both list helpers end in Update, so a single assignment re-serializes the
 * entire object. The list helpers build a new list and assign it through its property, which is
 * what triggers the save.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace GameLib
{
    public class AccountConfiguration
    {
        /// <summary>
        /// Shared record; stays null until Load runs.
        /// </summary>
        static private AccountConfiguration m_Instance;

        private string _recentServer;
        private BuildConfiguration.AccountType _server_accountType;
        private BuildConfiguration.AccountType _accountType;
        private string _accountID;
        private string _accountAuth;
        private List<string> _recentAccountID;
        private string _token;
        private bool _isReview;
        private List<string> _gameConfigList;

        static public AccountConfiguration Instance
        {
            get
            {
                if (m_Instance == null) Load();
                return m_Instance;
            }
        }

        /// <summary>
        /// Coroutine form of initialisation that yields end-of-frame waits until IsInit reports an
        /// instance.
        /// </summary>
        static public IEnumerator RequestInit()
        {
            if (!IsInit())
            {
                Load();
                while (!IsInit())
                {
                    yield return WaitSecond.EndOfFrame;
                }
            }
        }

        static public void Load()
        {
            // Does nothing if a record already exists; when deserialization yields null, a default
            // record is created so callers never get null.
            if (m_Instance == null) m_Instance = PlayerPrefsSerializer.DeSerialize<AccountConfiguration>("AuditionAccountInfo");
            if (m_Instance == null) m_Instance = new AccountConfiguration();
        }

        static public bool IsInit()
        {
            return (m_Instance != null);
        }

        /// <summary>
        /// Writes the whole object under the same key Load reads, so any field change persists only
        /// once this runs.
        /// </summary>
        public void Update()
        {
            PlayerPrefsSerializer.Serialize("AuditionAccountInfo", this);
        }

        /// <summary>
        /// Resets identity fields to Guest and empty values but leaves both recent lists untouched,
        /// then saves once.
        /// </summary>
        public void Clear()
        {
            _recentServer = string.Empty;
            _accountID = string.Empty;
            _accountAuth = string.Empty;
            _server_accountType = BuildConfiguration.AccountType.Guest;
            _accountType = BuildConfiguration.AccountType.Guest;
            _token = string.Empty;
            _isReview = false;
            Update();
        }

        public string RecentServer
        {
            get { return _recentServer; }
            set
            {
                _recentServer = value;
                Update();
            }
        }

        public BuildConfiguration.AccountType ServerAccountType
        {
            get { return _server_accountType; }
            set
            {
                _server_accountType = value;
                Update();
            }
        }

        public BuildConfiguration.AccountType AccountType
        {
            get { return _accountType; }
            set
            {
                _accountType = value;
                Update();
            }
        }

        public string AccountID
        {
            get { return _accountID; }
            set
            {
                _accountID = value;
                Update();
            }
        }

        public string AccountAuth
        {
            get { return _accountAuth; }
            set
            {
                _accountAuth = value;
                Update();
            }
        }

        public List<string> RecentAccountID
        {
            get { return _recentAccountID; }
            set
            {
                _recentAccountID = value;
                Update();
            }
        }

        /// <summary>
        /// Removes any earlier copy of pID, appends it at the end, then keeps only the last three
        /// entries in list order.
        /// </summary>
        public void RecentAddAccountID(string pID)
        {
            List<string> temp = new List<string>();
            if (_recentAccountID != null)
            {
                for (int i = 0; i < _recentAccountID.Count; i++)
                {
                    // Equals is called on each stored entry, so matching copies of pID are dropped
                    // before it is re-added.
                    if (!_recentAccountID[i].Equals(pID)) temp.Add(_recentAccountID[i]);
                }
            }
            if (temp.Contains(pID)) temp.Remove(pID);
            temp.Add(pID);

            // Newest entry sits last, e.g. [a,b,c] plus d gives [a,b,c,d] and keeps [b,c,d];
            // adding b instead gives [a,c,b].
            if (temp.Count > 3) RecentAccountID = temp.GetRange(temp.Count - 3, 3);
            else RecentAccountID = temp;
        }

        public string GCM_TOKEN
        {
            get { return _token; }
            set
            {
                _token = value;
                Update();
            }
        }

        public bool IsReview
        {
            get { return _isReview; }
            set
            {
                _isReview = value;
                Update();
            }
        }

        public List<string> GameConfigList
        {
            get { return _gameConfigList; }
            set
            {
                _gameConfigList = value;
                Update();
            }
        }

        /// <summary>
        /// Null or empty ids are ignored; unlike RecentAddAccountID, the newest entry goes to the
        /// front.
        /// </summary>
        public void AddGameConfigList(string pID)
        {
            if (string.IsNullOrEmpty(pID)) return;

            List<string> temp = new List<string>();
            if (GameConfigList != null)
            {
                for (int i = 0; i < GameConfigList.Count; i++)
                {
                    temp.Add(GameConfigList[i]);
                }
            }

            // Either way pID ends at index 0, e.g. [a,b,c] plus b gives [b,a,c].
            if (!temp.Contains(pID)) temp.Insert(0, pID);
            else
            {
                temp.Remove(pID);
                temp.Insert(0, pID);
            }
            List<string> removeValue = new List<string>();
            // Walks from the end, removing while more than three remain, e.g. [d,a,b,c] drops c
            // and records it in removeValue.
            for (int i = temp.Count - 1; i >= 0; i--)
            {
                if (temp.Count > 3)
                {
                    removeValue.Add(temp[i]);
                    temp.Remove(temp[i]);
                }
            }

            // The trimmed list is saved first, then each dropped id's own preference key is
            // cleared if it exists.
            GameConfigList = temp;
            for (int i = 0; i < removeValue.Count; i++)
            {
                if (PlayerPrefsSerializer.HasKey(removeValue[i])) PlayerPrefsSerializer.Clear(removeValue[i]);
            }
        }
    }
}
