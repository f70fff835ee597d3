/*
 * Loads tutorial popup prefabs by name, shows them one at a time, and pages through their
 * contents. CreateTutorial instantiates each popup hidden and stores it by name; Open must come
 * after it, since it looks the name up, shows the popup, sets the game TimeScale to 0 and calls
 * InitButtonEvents. InitButtonEvents collects the popup's pages and navigator dots and wires the
 * buttons to ChangePage. ClosePopup destroys the popup, removes its entry and sets TimeScale back
 * to 1.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Zensator.DinoFireFighter
{
    public class DfWindow_Tutorial : JWindow_base
    {
        public static DfWindow_Tutorial Instance;

        #region Params
        public DfWindow_Tutorial.NSetting Setting = new DfWindow_Tutorial.NSetting();

        /// <summary>
        /// Popups keyed by the name passed to CreateTutorial; a name can be created only once until
        /// it is deleted.
        /// </summary>
        private Dictionary<string, GameObject> _currentPopup = new Dictionary<string, GameObject>();

        // 현재 튜토리얼에 따라서 생성될 튜토리얼 페이지 값 보관
        private GameObject _contentRoot;
        private List<GameObject> _contentPages = new List<GameObject>();
        private List<GameObject> _contentDots = new List<GameObject>();
        private Button _btnPrev;
        private Button _btnNext;
        private Button _btnClose;

        private readonly static Color COLOR_ACTIVATE = Color.white;
        /// <summary>
        /// A mid grey, used for the dimmed buttons and the dots of hidden pages.
        /// </summary>
        private readonly static Color COLOR_DEACTIVATE = new Color(160f / 255f, 160f / 255f, 160f / 255f, 255f / 255f);

        private int _pageIndex;
        /// <summary>
        /// Number of children under Contents; the navigator needs at least as many children, one
        /// dot per page.
        /// </summary>
        private int _maxPage;

        public DfRoot Root { get { return DfRoot.Instance; } }

        public DfAvatar MainAvatar { get { return Root.MainAvatar; } }
        public DfAvatarPlayerController MainAvatarController { get { return Root.MainAvatarController; } }
        #endregion

        #region Default Functions
        public override void Awake()
        {
            base.Awake();

            Instance = this;
        }
        #endregion

        #region Base Functions
        public void OnStartGameLevel()
        {

        }

        public void InitButtonEvents(string popupName)
        {
            if (null == _currentPopup) return;
            _pageIndex = 0;
            // The popup prefab must contain Contents, Header/ButtonClose, Pagination/ButtonPrev,
            // Pagination/ButtonNext and Navigator.
            _contentRoot = _currentPopup[popupName].transform.Find("Contents").gameObject;
            _maxPage = _contentRoot.transform.childCount;
            _btnClose = _currentPopup[popupName].transform.Find("Header/ButtonClose").GetComponent<Button>();
            _btnPrev = _currentPopup[popupName].transform.Find("Pagination/ButtonPrev").GetComponent<Button>();
            _btnPrev.GetComponent<Image>().color = COLOR_DEACTIVATE;

            _btnNext = _currentPopup[popupName].transform.Find("Pagination/ButtonNext").GetComponent<Button>();
            // With one page or none, Next starts dimmed.
            if (1 >= _maxPage)
            {
                _btnNext.GetComponent<Image>().color = COLOR_DEACTIVATE;
            }
            else
            {
                _btnNext.GetComponent<Image>().color = COLOR_ACTIVATE;
            }

            _contentPages.Clear();
            _contentDots.Clear();
            var navigator = _currentPopup[popupName].transform.Find("Navigator");
            for (int i = 0; i < _maxPage; ++i)
            {
                _contentPages.Add(_contentRoot.transform.GetChild(i).gameObject);
                _contentDots.Add(navigator.GetChild(i).gameObject);
            }
            // Shows the first page and sets both button tints for it.
            ChangePage(_pageIndex);

            // The lambda looks the name up again at click time, so that entry must still be in the
            // dictionary.
            _btnClose.onClick.AddListener(() => ClosePopup(_currentPopup[popupName]));
            _btnPrev.onClick.AddListener(OnClickPrevButton);
            _btnNext.onClick.AddListener(OnClickNextButton);
        }

        public void Open(string popupName)
        {
            gameObject.SetActive(true);
            _currentPopup[popupName].SetActive(true);

            // Pauses the game's TimeScale while the popup is open; ClosePopup sets it back to 1.
            DfScene_MainGame.TimeScale = 0f;
            InitButtonEvents(popupName);
        }

        // 튜토리얼 프리팹 생성
        public async Task CreateTutorial(string popupName)
        {
            // Dictionary.Add throws if the name is already present.
            _currentPopup.Add(popupName, await JAssetManager.InstantiateAsync(string.Format("07. Tutorials/" + popupName), Vector3.zero, Quaternion.identity, transform, false));
            // When the named prefab returns null, the fixed Popup_1-1 prefab is loaded under the
            // same name instead.
            if (null == _currentPopup[popupName]) _currentPopup[popupName] = await JAssetManager.InstantiateAsync(string.Format("07. Tutorials/Popup_1-1"), Vector3.zero, Quaternion.identity, transform, false);
            _currentPopup[popupName].transform.localPosition = Vector3.zero;
            _currentPopup[popupName].SetActive(false);
        }

        // 생성된 튜토리얼 창 모두 삭제
        public void DeleteTutorial()
        {
            // Destroys every stored popup, then clears the dictionary.
            foreach (var currentTutorial in _currentPopup)
            {
                Destroy(currentTutorial.Value.gameObject);
            }
            _currentPopup.Clear();
        }

        public void ClosePopup(GameObject popup)
        {
            if (null != popup) popup.SetActive(false);
            Destroy(popup.gameObject);
            // The entry holding this popup is removed, whatever the object's name.
            foreach (var currentTutorial in _currentPopup)
            {
                if (currentTutorial.Value == popup)
                {
                    _currentPopup.Remove(currentTutorial.Key);
                    // The loop breaks right after Remove, so the enumeration does not go on over
                    // the changed dictionary.
                    break;
                }
            }
            DfScene_MainGame.TimeScale = 1f;
        }

        public void OnClickPrevButton()
        {
            if (0 >= _pageIndex) return;
            ChangePage(--_pageIndex);
        }
        public void OnClickNextButton()
        {
            // For example, with 3 pages Next stops at index 2 and Prev stops at index 0.
            if (_maxPage - 1 <= _pageIndex) return;
            ChangePage(++_pageIndex);
        }
        public void ChangePage(int pageIndex)
        {
            // Out-of-range indices are logged and leave the display unchanged.
            if (0 > pageIndex || _maxPage <= pageIndex)
            {
                Debug.Log("[DfWindwo_Tutorial] ChangePage: Out of IndexRange");
                return;
            }

            if (0 < pageIndex)
            {
                _btnPrev.GetComponent<Image>().color = COLOR_ACTIVATE;
            }
            else
            {
                _btnPrev.GetComponent<Image>().color = COLOR_DEACTIVATE;
            }
            if (pageIndex < (_maxPage - 1))
            {
                _btnNext.GetComponent<Image>().color = COLOR_ACTIVATE;
            }
            else
            {
                _btnNext.GetComponent<Image>().color = COLOR_DEACTIVATE;
            }

            // Exactly one page is active, and its dot is the only one tinted white.
            for (int i = 0; i < _maxPage; ++i)
            {
                if (i == pageIndex)
                {
                    _contentPages[i].SetActive(true);
                    _contentDots[i].GetComponent<Image>().color = COLOR_ACTIVATE;

                }
                else
                {
                    _contentPages[i].SetActive(false);
                    _contentDots[i].GetComponent<Image>().color = COLOR_DEACTIVATE;
                }
            }
        }
        #endregion

        [System.Serializable]
        public class NSetting
        {

        }
    }
}
