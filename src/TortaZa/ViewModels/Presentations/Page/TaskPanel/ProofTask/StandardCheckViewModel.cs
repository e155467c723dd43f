using Microsoft.Office.Interop.Word;
using Npoi.Mapper;
using Serilog;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using Quadalor_Common.Common;
using Quadalor_Common.Core;
using Quadalor_Common.Definitions;
using Quadalor_Common.Interfaces.Base;
using Quadalor_Common.Interfaces.Corrections;
using Quadalor_Common.Models;
using Quadalor_Common.Models.Corrections;
using Quadalor_Common.Models.Events;
using Quadalor_Common.Util;
using Quadalor_Styles.Views.Presentations.Windows;
using TortaZa.Model.HostApplications;
using TortaZa.ViewModels.Presentations.Page.Account;
using TortaZa.Views.Forms.TaskPanels;
using TortaZa.Views.Presentations.Page.Account;
using TortaZa.Views.Presentations.Page.TaskPanel.ProofTask;
using Word = Microsoft.Office.Interop.Word;
using Application = System.Windows.Application;

namespace TortaZa.ViewModels.Presentations.Page.TaskPanel.ProofTask
{
    /// <summary>
    /// As a ProofTaskSubOption it overrides the base list, selection index, render and status
    /// hooks. MistakeList holds merged groups in the level views but corrected source occurrences
    /// in the Correction view, so code that indexes it has to know which view is active.
    /// </summary>
    public class StandardCheckViewModel : ProofTaskSubOption, ICorrectionMistakeActor
    {
        private CommandBase<CorrectionCategoryModel> correctAllTextCommand = new CommandBase<CorrectionCategoryModel>();
        private CommandBase popupMistakeTypeSelectorCommand = new CommandBase();
        private CommandBase closeUpdaterCommand = new CommandBase();
        private CommandBase viewExplainCommand = new CommandBase();
        private CommandBase updatePremiumCommand = new CommandBase();
        private CommandBase<MistakeTypeModel> mistakeTypeSwitchCommand = new CommandBase<MistakeTypeModel>();
        private CommandBase<CorrectionTypeModel> correctionTypeSwitchCommand = new CommandBase<CorrectionTypeModel>();
        private CommandBase<CorrectionCategoryModel> mistakeLevelSwitchCommand = new CommandBase<CorrectionCategoryModel>();
        private CommandBase openModifiedRecordCommand = new CommandBase();
        private CommandBase<string> jumpHyperLinkCommand = new CommandBase<string>();

        /// <summary>
        /// Rows added to MistakeList per batch, both on the first fill after a filter change and in
        /// each RenderMore call.
        /// </summary>
        private int batchRenderLimit = 50;      //单次渲染长度
        /// <summary>
        /// Largest number of rows RenderMore keeps in MistakeList; once a batch pushes past it,
        /// rows are trimmed from the end opposite to where the batch went in.
        /// </summary>
        private int totalRenderLimit = 200;     //渲染长度
        /// <summary>
        /// Number of rows in the window; with renderIndex it gives the slice of preRenderMistakes
        /// that MistakeList shows, e.g. renderIndex 50 and a count of 200 mean rows 50 to 249.
        /// </summary>
        private int alreadyRenderCount;         //已渲染长度
        /// <summary>
        /// Position in preRenderMistakes of the first row in MistakeList; reset to 0 on every
        /// filter change and moved by RenderMore trimming and by SelectMistake.
        /// </summary>
        private int renderIndex;
        /// <summary>
        /// Every row that passes the current filter, in list order; MistakeList is filled only from
        /// slices of it.
        /// </summary>
        private List<CorrectionMistake> preRenderMistakes = new List<CorrectionMistake>(); //预渲染List
        /// <summary>
        /// One cloned group per same-mistake key, each holding its occurrences; sameMistakeTable
        /// indexes into this list, so removing an entry requires UpdateSameMistakeTable afterwards.
        /// </summary>
        private List<CorrectionMistake> mergedMistakes = new List<CorrectionMistake>(); //预渲染List
        private ProofTaskPanelView host;
        private string oemName = "";
        /// <summary>
        /// Read from the application resources as the fix-all label, so Application.Current must
        /// exist when the view model is constructed.
        /// </summary>
        private string dealAllMistakeButtonText = (string)Application.Current.FindResource("ProofTaskCorrectionMistakeItemsReplaceAllTitle");
        /// <summary>
        /// Re-entrancy guard for DoMistakeTypeSwitch; both type-switch commands also report
        /// cannot-execute while it is set.
        /// </summary>
        private bool mistakeTypeModifing = false;
        /// <summary>
        /// Set while setValidMistakeType rebuilds the selectors, so DoCorrectionTypeSwitch ignores
        /// any switch requested during that rebuild.
        /// </summary>
        private bool validMistakeTypeModifing = false;
        private List<MistakeTypeModel> mistakeTypes = new List<MistakeTypeModel>();
        private ObservableCollection<MistakeTypeModel> premiumMistakTypes = new ObservableCollection<MistakeTypeModel>();
        /// <summary>
        /// Ability ids, as strings, of the currently selected types; compared with each mistake's
        /// Type.belongId to filter rows, passed to DispatchMarkMistake, and used for the level
        /// counts and status text.
        /// </summary>
        private List<string> selectedMistakeTypes = new List<string>();
        private bool useCorrectionType = false;
        private CorrectionTypeModel correctionType = null;
        private bool mistakeLevelModifing = false;
        private ObservableCollection<CorrectionCategoryModel> mistakeLevels;
        private CorrectionCategoryModel selectedMistakeLevel;
        /// <summary>
        /// Every occurrence handed to Initialize, premium ones included; grouping, counting, status
        /// and navigation all read from it.
        /// </summary>
        private ObservableCollection<CorrectionMistake> sourceMistakes = new ObservableCollection<CorrectionMistake>();
        private bool hasSubMistake = true;
        private bool isSelectAllMistakes = false;
        private int selectedTypeCount = 0;
        private int allTypeCount = 0;
        private string selectTypeCount = "";
        /// <summary>
        /// Tri-state header check box: true when every type is selected, false when none is, null
        /// for a partial selection.
        /// </summary>
        private bool? isSelecAllMistakeType = true;
        private bool isShowMistakeTypePopup = false;
        private bool isShowUpdater = false;
        private bool isExpand = false;
        private int totalPremiumMistakesCount = 0;
        private bool isShowProcessing = false;

        /// <summary>
        /// Maps GetSameMistakeKey to the group's index in mergedMistakes; after
        /// UpdateSameMistakeTable a key with no group maps to -1.
        /// </summary>
        private Dictionary<string, int> sameMistakeTable = new Dictionary<string, int>();

        /// <summary>
        /// Name must be set before SetControl, which resolves the view type from it, and Control
        /// must exist before its DataContext is set. MistakeLevels keeps All first and Correction
        /// last because setMistakeCategoriesItemsCount writes those totals by position; the enabled
        /// flags of the other levels come from the theme settings, and a disabled level is skipped
        /// when counting.
        /// </summary>
        public StandardCheckViewModel()
        {
            Name = GetViewFullName(this.GetType());
            SetControl();
            Title = "文本检测";
            Control.DataContext = this;
            MistakeLevels = new ObservableCollection<CorrectionCategoryModel>()
            {
                new CorrectionCategoryModel(MistakeCategoryTypes.All, 0, true, true),
                new CorrectionCategoryModel(MistakeCategoryTypes.HighLevel, 0, App.Setting.Custom.Theme.HighMistakeLevelColor.Enabled, false),
                new CorrectionCategoryModel(MistakeCategoryTypes.MediumLevel, 0, App.Setting.Custom.Theme.NormalMistakeLevelColor.Enabled, false),
                new CorrectionCategoryModel(MistakeCategoryTypes.LowLevel, 0, App.Setting.Custom.Theme.LowMistakeLevelColor.Enabled,false),
                new CorrectionCategoryModel(MistakeCategoryTypes.CustomCorrection, 0, App.Setting.Custom.Theme.CustomMistakeLevelColor.Enabled, false),
                new CorrectionCategoryModel(MistakeCategoryTypes.RiskLevel, 0, App.Setting.Custom.Theme.RiskMistakeLevelColor.Enabled, false),
                new CorrectionCategoryModel(MistakeCategoryTypes.Correction, 0, true, false)
            };
            CorrectAllTextCommand.CommandAction = DoCorrectAllText;
            MistakeTypeSwitchCommand.CommandAction = DoMistakeTypeSwitch;
            // The type switches refuse to run while a type switch is in progress, which keeps the
            // window from being rebuilt twice at once.
            MistakeTypeSwitchCommand.CanExecuteFunc = () =>
            {
                return !mistakeTypeModifing;
            };
            CorrectionTypeSwitchCommand.CommandAction = DoCorrectionTypeSwitch;
            CorrectionTypeSwitchCommand.CanExecuteFunc = () =>
            {
                return !mistakeTypeModifing;
            };
            MistakeLevelSwitchCommand.CommandAction = DoMistakeLevelSwitchCommand;
            MistakeLevelSwitchCommand.CanExecuteFunc = () =>
            {
                return !mistakeLevelModifing;
            };
            JumpHyperLinkCommand.CommandAction = DoJumpHyperLink;
            PopupMistakeTypeSelectorCommand.CommandAction = DoPopupMistakeTypeSelector;
            CloseUpdaterCommand = new CommandBase();
            CloseUpdaterCommand.CommandAction = DoCloseUpdater;
            UpdatePremiumCommand = new CommandBase();
            UpdatePremiumCommand.CommandAction = DoUpdatePremiumCommand;
            ViewExplainCommand = new CommandBase();
            ViewExplainCommand.CommandAction = DoExpand;
        }


        #region 事件处理Model

        public ProofTaskPanelView Host { get => host; set => host = value; }

        public override ObservableCollection<ProofTaskSubOption> ViewModelHoster
        {
            get => base.ViewModelHoster;

            set
            {
                base.ViewModelHoster = value;
            }
        }

        public override bool IsChecked
        {
            get
            {
                return base.IsChecked;
            }
            set
            {
                // Acts only on a real change: unchecking clears every text mark in the active
                // document, and checking again redraws only the rows currently in MistakeList, not
                // the whole filtered list.
                if (base.IsChecked != value)
                {
                    base.IsChecked = value;
                    if (!base.IsChecked)
                    {
                        DocumentAssembly d = Globals.ThisAddIn.GetActiveDocumentAssembly();
                        d.ClearAllTextMarks();
                    }
                    else
                        RenderMistakes(MistakeList.ToList());
                }
            }
        }

        #endregion

        #region 属性

        /// <summary>
        /// OEM商名
        /// </summary>
        public string OemName
        {
            get { return oemName; }
            set
            {
                oemName = value;
                this.NotifyPropertyChanged(nameof(OemName));
            }
        }

        /// <summary>
        /// 处理按钮的文字
        /// </summary>
        public string DealAllMistakeButtonText
        {
            get
            {
                return dealAllMistakeButtonText;
            }
            set
            {
                dealAllMistakeButtonText = value;
                this.NotifyPropertyChanged(nameof(DealAllMistakeButtonText));
            }
        }

        /// <summary>
        /// 使用纠错类型
        /// </summary>
        public bool UseCorrectionType
        {
            get
            {
                return useCorrectionType;
            }
            set
            {
                useCorrectionType = value;
                this.NotifyPropertyChanged(nameof(UseCorrectionType));
            }
        }

        /// <summary>
        /// 当前纠错类型对象
        /// </summary>
        public CorrectionTypeModel CorrectionType
        {
            get
            {
                return correctionType;
            }
            set
            {
                correctionType = value;
                this.NotifyPropertyChanged(nameof(CorrectionType));
            }
        }

        public List<MistakeTypeModel> MistakeTypes
        {
            get
            {
                return mistakeTypes;
            }
            set
            {
                if (value != mistakeTypes)
                {
                    mistakeTypes = value;
                    this.NotifyPropertyChanged(nameof(MistakeTypes));
                }
            }
        }

        public ObservableCollection<MistakeTypeModel> PremiumMistakTypes
        {
            get
            {
                return premiumMistakTypes;
            }
            set
            {
                if (value != premiumMistakTypes)
                {
                    premiumMistakTypes = value;
                    this.NotifyPropertyChanged(nameof(PremiumMistakTypes));
                }
            }
        }

        public ObservableCollection<CorrectionCategoryModel> MistakeLevels
        {
            get
            {
                return mistakeLevels;
            }
            set
            {
                if (value != mistakeLevels)
                {
                    mistakeLevels = value;
                    this.NotifyPropertyChanged(nameof(MistakeLevels));
                }
            }
        }

        public CorrectionCategoryModel SelectedMistakeLevel
        {
            get
            {
                return selectedMistakeLevel;
            }
            set
            {
                if (value != selectedMistakeLevel)
                {
                    selectedMistakeLevel = value;
                    this.NotifyPropertyChanged(nameof(SelectedMistakeLevel));
                }
            }
        }

        public ObservableCollection<CorrectionMistake> SourceMistakes
        {
            get
            {
                return sourceMistakes;
            }
            set
            {
                if (value != sourceMistakes)
                {
                    sourceMistakes = value;
                    this.NotifyPropertyChanged(nameof(SourceMistakes));
                }
            }
        }

        /// <summary>
        /// 是否含有子错误
        /// </summary>
        public bool HasSubMistake
        {
            get
            {
                return hasSubMistake;
            }
            set
            {
                hasSubMistake = value;
                this.NotifyPropertyChanged(nameof(HasSubMistake));
            }
        }

        public bool IsSelectAllMistakes
        {
            get
            {
                return isSelectAllMistakes;
            }
            set
            {
                isSelectAllMistakes = value;
                this.NotifyPropertyChanged(nameof(IsSelectAllMistakes));
            }
        }

        public override int SelectIndex
        {
            get => base.SelectIndex;
            set
            {
                base.SelectIndex = value;
                // Indexes outside MistakeList are ignored, and while isModifingAllMistake is set
                // the row is not selected, so a bulk fix does not jump through each row in the
                // document.
                if (MistakeList?.Count > 0 && base.SelectIndex >= 0 && base.SelectIndex < MistakeList.Count && !isModifingAllMistake)
                {
                    MistakeList[base.SelectIndex].SelectMistake();
                }
            }
        }

        public override ObservableCollection<CorrectionMistake> MistakeList
        {
            get => base.MistakeList;
            set
            {
                base.MistakeList = value;
            }
        }

        public int SelectedTypeCount
        {
            get => selectedTypeCount;
            set
            {
                selectedTypeCount = value;
                // Builds the label from the count: a value equal to AllTypeCount gives 全部,
                // otherwise the number with its unit, e.g. 3 of 5 types gives 3种.
                SelectTypeCount = value == AllTypeCount ? "全部" : value.ToString() + "种";
            }
        }

        public int AllTypeCount
        {
            get => allTypeCount;
            set
            {
                allTypeCount = value;
                SelectTypeCount = value == AllTypeCount ? "全部" : value.ToString() + "种";
            }
        }

        public bool? IsSelecAllMistakeType
        {
            get => isSelecAllMistakeType;
            set
            {
                if (value != isSelecAllMistakeType)
                {
                    isSelecAllMistakeType = value;
                    this.NotifyPropertyChanged(nameof(IsSelecAllMistakeType));
                }
            }
        }

        public string SelectTypeCount
        {
            get => selectTypeCount;
            set
            {
                if (value != selectTypeCount)
                {
                    selectTypeCount = value;
                    this.NotifyPropertyChanged(nameof(SelectTypeCount));
                }
            }
        }

        public bool IsShowMistakeTypePopup
        {
            get
            {
                return isShowMistakeTypePopup;
            }
            set
            {
                if (value != isShowMistakeTypePopup)
                {
                    isShowMistakeTypePopup = value;
                    this.NotifyPropertyChanged(nameof(IsShowMistakeTypePopup));
                }
            }
        }    

        public bool IsShowUpdater
        {
            get
            {
                return isShowUpdater;
            }
            set
            {
                if(value != isShowUpdater)
                {
                    isShowUpdater = value;
                    this.NotifyPropertyChanged(nameof(IsShowUpdater));
                }
            }
        }

        public bool IsExpand
        {
            get
            {
                return isExpand;
            }
            set
            {
                isExpand = value;
                this.NotifyPropertyChanged(nameof(IsExpand));
            }
        }

        /// <summary>
        /// 智能纠错总量
        /// </summary>
        public int TotalPremiumMistakesCount
        {
            get
            {
                return totalPremiumMistakesCount;
            }
            set
            {
                if (value!= totalPremiumMistakesCount)
                {
                    totalPremiumMistakesCount = value;
                    this.NotifyPropertyChanged(nameof(TotalPremiumMistakesCount));
                }
            }
        }

        #endregion

        #region 命令处理Model

        public CommandBase<CorrectionCategoryModel> CorrectAllTextCommand
        {
            get { return correctAllTextCommand; }
            set { correctAllTextCommand = value; }
        }
        public CommandBase PopupMistakeTypeSelectorCommand
        {
            get { return popupMistakeTypeSelectorCommand; }
            set { popupMistakeTypeSelectorCommand = value; }
        }

        public CommandBase CloseUpdaterCommand
        {
            get { return closeUpdaterCommand; }
            set { closeUpdaterCommand = value; }
        }

        public CommandBase ViewExplainCommand
        {
            get { return viewExplainCommand; }
            set { viewExplainCommand = value; }
        }

        public CommandBase UpdatePremiumCommand
        {
            get { return updatePremiumCommand; }
            set { updatePremiumCommand = value; }
        }

        public CommandBase<MistakeTypeModel> MistakeTypeSwitchCommand
        {
            get { return mistakeTypeSwitchCommand; }
            set { mistakeTypeSwitchCommand = value; }
        }
        public CommandBase<CorrectionTypeModel> CorrectionTypeSwitchCommand
        {
            get { return correctionTypeSwitchCommand; }
            set { correctionTypeSwitchCommand = value; }
        }
        public CommandBase<CorrectionCategoryModel> MistakeLevelSwitchCommand
        {
            get { return mistakeLevelSwitchCommand; }
            set { mistakeLevelSwitchCommand = value; }
        }
        public CommandBase OpenModifiedRecordCommand
        {
            get { return openModifiedRecordCommand; }
            set { openModifiedRecordCommand = value; }
        }
        public CommandBase<string> JumpHyperLinkCommand
        {
            get { return jumpHyperLinkCommand; }
            set { jumpHyperLinkCommand = value; }
        }

        /// <summary>
        /// Returns a fresh command on every read, each one toggling the type popup.
        /// </summary>
        public CommandBase SelectMistakeTypeCommand
        {
            get
            {
                return new CommandBase
                {
                    CommandAction = () => { IsShowMistakeTypePopup = !IsShowMistakeTypePopup; }
                };
            }
        }
        #endregion

        #region 抽象方法
        /// <summary>
        /// Creates the view by reflection from Name through its parameterless constructor and
        /// stores it as Control. Type.GetType returns null when Name does not resolve, and the next
        /// line would then throw.
        /// </summary>
        protected void SetControl()
        {
            Type type = Type.GetType(Name);
            object t = type.Assembly.CreateInstance(type.FullName);
            FrameworkElement c = (FrameworkElement)t;
            Control = c;
        }
        #endregion

        #region 初始化
        /// <summary>
        /// Resets the window, guards and groups, then, only when mistakes were given, selects the
        /// All level, builds the type selectors, groups the occurrences and lists the first batch
        /// of groups. setValidMistakeType has to run before the render because it fills
        /// selectedMistakeTypes. The updater banner appears only for a premium user when premium
        /// types were found. Example: 130 groups leave rows 0 to 49 in MistakeList with renderIndex
        /// 0 and alreadyRenderCount 50.
        /// </summary>
        public override void Initialize(List<CorrectionMistake> mistakes = null, bool isSaved = false, CorrectionTaskPanelSubdivides industry = CorrectionTaskPanelSubdivides.ALL, int depth = 0)
        {
            base.Initialize(mistakes, isSaved, industry, depth);
            Log.Information("StandardCheckViewModel Initialize Start");

            IsSelecAllMistakeType = true;
            SelectTypeCount = "全部";
            mistakeTypeModifing = false;
            mistakeLevelModifing = false;
            renderIndex = 0;
            alreadyRenderCount = 0;
            preRenderMistakes.Clear();
            mergedMistakes.Clear();
            MistakeList.Clear();
            isShowProcessing = false;
            // The occurrences are copied into a new collection, so later removals from
            // SourceMistakes leave the caller's list as it was.
            SourceMistakes = mistakes == null ? new ObservableCollection<CorrectionMistake>() : new ObservableCollection<CorrectionMistake>(mistakes);
            if (mistakes != null && mistakes.Any())
            {
                SelectedMistakeLevel = MistakeLevels[0];
                DealAllMistakeButtonText = (string)Application.Current.FindResource("ProofTaskCorrectionMistakeItemsReplaceAllTitle"); //修改按钮为处理全部修改
                setValidMistakeType();
                if (Service.LoginedUser?.Version == UserTypeEnum.Premium && TotalPremiumMistakesCount > 0)
                {
                    IsShowUpdater = true;
                }
                else
                {
                    IsShowUpdater = false;
                }
                InitSameMistakeTable(isSaved);
                // Unlike the level and type switches, no level or type filter is applied here:
                // every merged group becomes a candidate row.
                mergedMistakes.ForEach(s => preRenderMistakes.Add(s));
                List<CorrectionMistake> preRenderMs = preRenderMistakes.Take(batchRenderLimit).ToList();             //取前单批数据即可
                preRenderMs.ForEach(m => MistakeList.Add(m));
                RenderMistakes(preRenderMs);
                alreadyRenderCount += preRenderMs.Count;
            }
            setTaskPanelStatusAndMessage();
            Log.Information("StandardCheckViewModel Initialize end");
        }

        /// <summary>
        /// Joins the type's belongId, the confidence, the word and the first suggestion with
        /// hyphens; a mistake without suggestions gives an empty last part. Example: belongId 12,
        /// word ab and first suggestion ac give 12-&lt;confidence&gt;-ab-ac. Occurrences with equal
        /// keys share one group.
        /// </summary>
        public string GetSameMistakeKey(CorrectionMistake mistake)
        {
            return $"{mistake.Type.belongId}-{mistake.Confidence}-{mistake.Word}-{mistake.Suggestions.FirstOrDefault()}";
        }

        /// <summary>
        /// Groups the source mistakes into mergedMistakes. sameMistakeTable maps each same-mistake key
        /// to its index in mergedMistakes. Premium mistakes are skipped and so never appear in the
        /// merged list. Ranges are bound to the document only for unsaved results.
        /// </summary>
        private void InitSameMistakeTable(bool isSaved)
        {
            DocumentAssembly d = Globals.ThisAddIn.GetActiveDocumentAssembly();
            sameMistakeTable.Clear();
            for (int i = 0; i < SourceMistakes.Count; i++)
            {
                CorrectionMistake mistake = SourceMistakes[i];
                if (mistake.IsPremium)
                {
                    continue;
                }
                if (!isSaved)
                {
                    mistake.InitRange(d.Host);
                }
                mistake.IsShow = true;
                string key = GetSameMistakeKey(mistake);
                // A known key adds the occurrence to its existing group and subscribes
                // ModifiedHandler on the occurrence itself.
                if (sameMistakeTable.TryGetValue(key, out int index))
                {
                    mergedMistakes[index].AddMistake(mistake);
                    mistake.ModifiedEventPublisher.CorrectionMistakeModified += ModifiedHandler;
                }
                else
                {
                    // A new key clones the occurrence as a WordCorrectionMistake group head,
                    // subscribes ModifiedHandler on the clone, and adds the original occurrence as
                    // the group's first member, so each group holds all its occurrences including
                    // the first.
                    WordCorrectionMistake word = mistake.Clone<WordCorrectionMistake>();
                    mergedMistakes.Add(word);
                    int mergeIndex = mergedMistakes.IndexOf(word);
                    word.ModifiedEventPublisher.CorrectionMistakeModified += ModifiedHandler;
                    mergedMistakes[mergeIndex].AddMistake(mistake);
                    sameMistakeTable.Add(key, mergeIndex);
                }
            }
        }

        /// <summary>
        /// Rebuilds the key table after a group has left mergedMistakes. Each key of the source
        /// mistakes points to the group with that key again, or to -1 if there is none.
        /// </summary>
        private void UpdateSameMistakeTable()
        {
            DocumentAssembly d = Globals.ThisAddIn.GetActiveDocumentAssembly();
            sameMistakeTable.Clear();
            for (int i = 0; i < SourceMistakes.Count; i++)
            {
                CorrectionMistake mistake = SourceMistakes[i];
                string key = GetSameMistakeKey(mistake);
                // The first source mistake with a given key decides its entry; premium mistakes
                // take part here too, and FindIndex gives -1 for any key without a group. Example:
                // groups A, B, C with B removed leave A at 0 and C at 1.
                if (!sameMistakeTable.TryGetValue(key, out var index))
                {
                    int mergeIndex = mergedMistakes.FindIndex(x => GetSameMistakeKey(x) == key);
                    sameMistakeTable.Add(key, mergeIndex);
                }
            }
        }

        public override List<CorrectionMistake> GetMistakeList(bool findInSource = true, bool selectPart = false)
        {
            List<CorrectionMistake> correctionMistake = findInSource ? SourceMistakes.ToList() : MistakeList.ToList();

            // Both sources are copied with ToList before filtering, so the result stays stable
            // while handlers change the panel collections.
            if (correctionMistake != null && correctionMistake.Any())
            {
                Func<CorrectionMistake, bool> func = GetMistakeFilterLambda(selectPart);

                return correctionMistake.Where(func).ToList();
            }
            else
                return new List<CorrectionMistake>();
        }
        /// <summary>
        /// The &amp;&amp; operators bind tighter than ||, so any mistake with IsShow set passes
        /// every non-selectPart filter, whatever its level or state. With selectPart set, IsShow is
        /// required as well. The Correction level selects mistakes that are already corrected, and
        /// every other level selects mistakes that are still uncorrected.
        /// </summary>
        private Func<CorrectionMistake, bool> GetMistakeFilterLambda(bool selectPart)
        {
            Func<CorrectionMistake, bool> func = null;
            // SelectedMistakeLevel must be set before this runs, and Initialize sets it only when
            // there are mistakes. The lambdas read SelectedMistakeLevel each time they are
            // invoked, not when they are built.
            if (!selectPart)
            {
                //筛选出这一次渲染的错误以及置信度
                if (SelectedMistakeLevel.CategoryID != MistakeCategoryTypes.Correction)
                {
                    if (SelectedMistakeLevel.CategoryID == MistakeCategoryTypes.All)
                    {
                        func = (x) => !x.IsPremium && !x.IsCorrect || x.IsShow;
                    }
                    else
                    {
                        func = (x) => x.IsShow || !x.IsCorrect && x.Confidence == SelectedMistakeLevel.CategoryID && !x.IsPremium;
                    }
                }
                else       //全部已修改
                {
                    func = (x) => !x.IsPremium && x.IsCorrect || x.IsShow;
                }
            }
            else
            {
                //筛选出这一次渲染的错误以及置信度
                if (SelectedMistakeLevel.CategoryID != MistakeCategoryTypes.Correction)
                {
                    if (SelectedMistakeLevel.CategoryID == MistakeCategoryTypes.All)
                    {
                        func = (x) => !x.IsCorrect && x.IsShow && !x.IsPremium;
                    }
                    else
                    {
                        func = (x) => !x.IsCorrect && x.Confidence == SelectedMistakeLevel.CategoryID && x.IsShow && !x.IsPremium;
                    }
                }
                else       //全部已修改
                {
                    func = (x) => x.IsCorrect && x.IsShow && !x.IsPremium;
                }
            }
            return func;
        }

        #endregion

        #region  控件交互处理


        /// <summary>
        /// 处理全部错误
        /// </summary>
        /// <param name="model"></param>
        private void DoCorrectAllText(CorrectionCategoryModel model)
        {
            if (model != null)
            {
                // In the Correction view the action applies to corrected mistakes taken from the whole
                // source list. In other views it applies to the shown, uncorrected rows.
                bool isAll = model.CategoryID == MistakeCategoryTypes.Correction;
                List<CorrectionMistake> mistakes = GetMistakeList(findInSource: isAll, selectPart: true);
                if (!isAll)
                {
                    // While set, the SelectIndex setter does not select rows, so the fixes below
                    // do not move the Word selection one row at a time.
                    isModifingAllMistake = true;
                }

                // The fixes run over a separate copy, so handlers that remove items from the panel
                // lists during a fix do not disturb the loop.
                mistakes.ToList().ForEach(x => x.FixMistakes());
                if (!isAll)
                {
                    isModifingAllMistake = false;
                }
            }
        }

        /// <summary>
        /// 错误类型变更
        /// </summary>
        /// <param name="selected"></param>
        private void DoCorrectionTypeSwitch(CorrectionTypeModel selected)
        {
            // Ignored for a missing or read-only node and while setValidMistakeType is rebuilding
            // the selectors.
            if (selected != null && !selected.IsReadOnly && !validMistakeTypeModifing)
            {
                // selected.IsReadOnly is false at this point, so this clears the type-switch guard
                // rather than setting it.
                mistakeTypeModifing = selected.IsReadOnly;
                //获取选中的错误
                selectedMistakeTypes.Clear();
                // The selected ids are read again from the whole CorrectionType tree, not just
                // from the toggled node, and their number becomes the selected count.
                CorrectionType.GetAbilities(selectedMistakeTypes, false);
                SelectedTypeCount = selectedMistakeTypes.Count;
                //初始化选中错误
                renderIndex = 0;
                alreadyRenderCount = 0;
                preRenderMistakes.Clear();
                MistakeList.Clear();

                DocumentAssembly d = Globals.ThisAddIn.GetActiveDocumentAssembly();
                d.ClearAllTextMarks();

                //筛选出这一次渲染的错误
                if (SelectedMistakeLevel.CategoryID == MistakeCategoryTypes.Correction)
                {
                    SourceMistakes.ForEach(sm => sm.IsShow = false);
                    SourceMistakes.Where(x => x.IsCorrect && !x.IsPremium).ForEach(x => {
                        x.IsShow = true;
                        preRenderMistakes.Add(x);
                    });
                }
                else if (SelectedMistakeLevel.CategoryID == MistakeCategoryTypes.All)
                {
                    mergedMistakes.Where(x => !x.IsCorrect && !x.IsPremium && selectedMistakeTypes.Contains(x.Type.belongId.ToString())).ForEach(x => preRenderMistakes.Add(x));
                }
                else//根据级别修改时
                {
                    mergedMistakes.Where(x => !x.IsCorrect && x.Confidence == SelectedMistakeLevel.CategoryID && !x.IsPremium && selectedMistakeTypes.Contains(x.Type.belongId.ToString())).ForEach(x => preRenderMistakes.Add(x));
                }
                List<CorrectionMistake> preRenderMs = preRenderMistakes.Take(batchRenderLimit).ToList();
                preRenderMs.ForEach(m => MistakeList.Add(m));
                RenderMistakes(preRenderMs);
                alreadyRenderCount += preRenderMs.Count;
                selected.IsReadOnly = false;
            }
        }

        /// <summary>
        /// 筛选指定规则错误
        /// </summary>
        /// <param name="model"></param>
        private void DoMistakeTypeSwitch(MistakeTypeModel model)
        {
            // A second request while one is running is ignored; the flag is cleared once the marks
            // are redrawn.
            if(!mistakeTypeModifing) 
            {
                mistakeTypeModifing = true;
                if (model != null)
                {
                    // Toggling a group pushes its check state down to every sub-type in its list.
                    if (model.list != null && model.list.Any())
                    {
                        model.list.ToList().ForEach(x =>
                        {
                            x.IsChecked = model.IsChecked;
                        });
                    }
                }
                else if (model == null)
                {
                    bool? target = IsSelecAllMistakeType;
                    foreach (MistakeTypeModel mistake in MistakeTypes)
                    {
                        mistake.IsChecked = target;
                        foreach (MistakeTypeModel sub in mistake.list)
                        {
                            sub.IsChecked = target;
                        }
                    }
                }
                // Group states, selectedMistakeTypes and the header are recomputed first, then the
                // marks of source mistakes passing the unfiltered-view test are redrawn with the
                // new type selection handed to DispatchMarkMistake. MistakeList and
                // preRenderMistakes are not rebuilt here.
                setMistakeTypeStatus();
                RenderMistakes(GetMistakeList(findInSource: true, selectPart: false));
                mistakeTypeModifing = false;
            }
        }

        /// <summary>
        /// 错误级别变更
        /// </summary>
        /// <param name="model"></param>
        private void DoMistakeLevelSwitchCommand(CorrectionCategoryModel model)
        {
            // The type popup closes on every call, even when the switch itself is ignored.
            HidePopupMistakeTypeFrame();
            if (!mistakeLevelModifing && model != null)
            {
                mistakeLevelModifing = true;
                SelectedMistakeLevel = model;
                // The Correction level turns the bulk button into revert-all. Every other level makes it
                // fix-all.
                if (model.CategoryID == MistakeCategoryTypes.Correction)
                {
                    DealAllMistakeButtonText = (string)Application.Current.FindResource("ProofTaskCorrectionMistakeItemsRevocationAllTitle"); //修改按钮为恢复全部
                }
                else
                {
                    DealAllMistakeButtonText = (string)Application.Current.FindResource("ProofTaskCorrectionMistakeItemsReplaceAllTitle"); //修改按钮为处理全部修改
                }

                renderIndex = 0;
                alreadyRenderCount = 0;
                preRenderMistakes.Clear();
                MistakeList.Clear();

                DocumentAssembly d = Globals.ThisAddIn.GetActiveDocumentAssembly();
                d.ClearAllTextMarks();

                //筛选出这一次渲染的错误
                if (SelectedMistakeLevel.CategoryID == MistakeCategoryTypes.Correction)
                {
                    SourceMistakes.ForEach(sm => sm.IsShow = false);
                    SourceMistakes.Where(x => x.IsCorrect && !x.IsPremium).ForEach(x => {
                        x.IsShow = true;
                        preRenderMistakes.Add(x);
                    });
                }
                else if (SelectedMistakeLevel.CategoryID == MistakeCategoryTypes.All)
                {
                    mergedMistakes.Where(x => !x.IsCorrect && !x.IsPremium && selectedMistakeTypes.Contains(x.Type.belongId.ToString())).ForEach(x => preRenderMistakes.Add(x));
                }
                else//根据级别修改时
                {
                    mergedMistakes.Where(x => !x.IsCorrect && x.Confidence == SelectedMistakeLevel.CategoryID && !x.IsPremium && selectedMistakeTypes.Contains(x.Type.belongId.ToString())).ForEach(x => preRenderMistakes.Add(x));
                }
                // Only the first batch is listed and marked; the remaining rows are added by
                // RenderMore.
                List<CorrectionMistake> preRenderMs = preRenderMistakes.Take(batchRenderLimit).ToList();
                preRenderMs.ForEach(m => MistakeList.Add(m));
                RenderMistakes(preRenderMs);
                alreadyRenderCount += preRenderMs.Count;
                // The guard is released only after the window is rebuilt, so
                // MistakeLevelSwitchCommand reports cannot-execute until then.
                mistakeLevelModifing = false;
            }
        }

        /// <summary>
        /// 展开智能纠错内容
        /// </summary>
        private void DoExpand()
        {
            IsExpand = true;
        }

        /// <summary>
        /// 跳转到超链接中
        /// </summary>
        /// <param name="url">所指向的网页地址</param>
        private void DoJumpHyperLink(string url)
        {
            // Null or empty addresses are ignored, and the popup closes only when a page is
            // actually opened.
            if (!string.IsNullOrEmpty(url))
            {
                HidePopupMistakeTypeFrame();
                url.OpenInBrowser();
            }
        }

        /// <summary>
        /// 转向智能纠错高级版面板
        /// </summary>
        private void DoUpdatePremiumCommand()
        {
            // A logged-in user who is not premium gets the 460 by 360 upgrade view; a premium
            // user, or no logged-in user at all, gets the 1100 by 650 level view. ShowDialog
            // blocks until the window closes; the first branch then closes it for any result, the
            // second only when the dialog returned true.
            MainWindowV00 window = new MainWindowV00();
            if (Service.LoginedUser != null && Service.LoginedUser.Version != UserTypeEnum.Premium)
            {
                UpgradedView view = new UpgradedView(window);
                window.Width = 460;
                window.Height = 360;
                window.ViewModel.AddContent(view);
                window.ViewModel.Initialize();
                bool? dialogResult = window.ShowDialog();
                if (dialogResult.HasValue)
                {
                    window.Close();
                }
            }
            else
            {
                UpgradeLevelView view = new UpgradeLevelView(window);
                window.ViewModel.AddContent(view);
                window.Width = 1100;
                window.Height = 650;
                window.ViewModel.Initialize();
                bool? dialogResult = window.ShowDialog();
                if (dialogResult == true)
                {
                    window.Close();
                }
            }
        }

        public void HidePopupMistakeTypeFrame()
        {
            IsShowMistakeTypePopup = false;
        }

        private void DoPopupMistakeTypeSelector()
        {
            IsShowMistakeTypePopup = !IsShowMistakeTypePopup;
        }

        /// <summary>
        /// 关闭智能纠错提示
        /// </summary>
        private void DoCloseUpdater()
        {
            IsShowUpdater = false;
            HidePopupMistakeTypeFrame();
        }

        /// <summary>
        /// 全部清除，而非恢复至原文状态
        /// </summary>
        public override void ClearMistakes()
        {
            // Drops every list the panel keeps without touching the document text; the level
            // counts are then recomputed from the empty source, so every level reads zero.
            base.ClearMistakes();
            DocumentAssembly d = Globals.ThisAddIn.GetActiveDocumentAssembly();
            Log.Information("清除所有错误，共计{0}", SourceMistakes.Count);
            MistakeList.Clear();
            SourceMistakes.Clear();
            preRenderMistakes.Clear();
            mergedMistakes.Clear();
            Status = TaskPanelStatusEum.Undone;
            Message = "已清除全部标记";
            setMistakeCategoriesItemsCount();
        }

        /// <summary>
        /// 错误类型筛选状态设置
        /// </summary>
        private void setMistakeTypeStatus()
        {
            selectedMistakeTypes.Clear();
            int count = 0;
            foreach (MistakeTypeModel mistake in MistakeTypes)
            {
                int subCount = 0;
                foreach (MistakeTypeModel sub in mistake.list)
                {
                    if (sub.IsChecked == true)
                    {
                        count++;
                        subCount++;
                        selectedMistakeTypes.Add(sub.ability_ids.FirstOrDefault().ToString());
                    }
                }
                if (subCount == mistake.list.Count)
                {
                    mistake.IsChecked = true;
                }
                else if (subCount == 0)
                {
                    mistake.IsChecked = false;
                }
                else
                {
                    mistake.IsChecked = null;
                }
            }
            SelectedTypeCount = count;
            if (SelectedTypeCount == AllTypeCount)
            {
                IsSelecAllMistakeType = true;
            }
            else if (SelectedTypeCount == 0)
            {
                IsSelecAllMistakeType = false;
            }
            else
            {
                IsSelecAllMistakeType = null;
            }
        }

        /// <summary>
        /// Builds the type selectors from the types that occur in SourceMistakes: a pruned
        /// CorrectionType tree when App.UseCorrectionType is set, otherwise MistakeTypes groups
        /// plus PremiumMistakTypes. Either way it refills selectedMistakeTypes and AllTypeCount
        /// with every type found and selected, which RenderMistakes and the counts rely on.
        /// validMistakeTypeModifing stays set while it runs so DoCorrectionTypeSwitch ignores
        /// requests.
        /// </summary>
        private void setValidMistakeType()
        {
            validMistakeTypeModifing = true;
            MistakeTypes.Clear();
            PremiumMistakTypes.Clear();
            selectedMistakeTypes.Clear();
            TotalPremiumMistakesCount = 0;
            AllTypeCount = 0;
            if (SourceMistakes?.Count == 0)
            {
                return;
            }
            // The view flag mirrors the application setting so that only the matching selector is
            // shown.
            UseCorrectionType = App.UseCorrectionType;
            if (App.UseCorrectionType)
            {
                var mistakeGroup = SourceMistakes.GroupBy(x => x.Type.belongId);
                if (mistakeGroup.Any())
                {
                    // Starts from an emptied clone of the global tree so that only abilities
                    // occurring in the source are added back.
                    CorrectionType = App.CorrectionType.Clone() as CorrectionTypeModel;
                    CorrectionType.ClearThis();
                    foreach (var group in mistakeGroup)
                    {
                        // For an ability not yet in the working tree, its node is cloned from the
                        // global tree and the loop climbs its parents: each cloned node is added
                        // to its parent, the climb stops at the first parent already in the
                        // working tree, and it also ends when ParentId is negative or no parent is
                        // found. A second ability under an already added parent is thus attached
                        // to that parent directly.
                        if (CorrectionType.FindByAbility(group.Key) == null)
                        {
                            CorrectionTypeModel parent = App.CorrectionType.FindByAbility(group.Key).Clone() as CorrectionTypeModel;
                            parent.Selected = true;
                            CorrectionTypeModel previous = CorrectionType.FindById(parent.ParentId) ?? App.CorrectionType.FindById(parent.ParentId).Clone() as CorrectionTypeModel;
                            if (previous != null)
                                while (previous != null)
                                {
                                    if (CorrectionType.FindById(parent.ParentId) != null && previous.FindByAbility(parent.SelfId) == null)
                                    {
                                        previous.Add(parent);
                                        break;
                                    }
                                    if (parent != null)
                                    {
                                        previous.Add(parent);
                                    }
                                    parent = previous;
                                    previous = (parent.ParentId >= 0) ? CorrectionType.FindById(parent.ParentId) ?? App.CorrectionType.FindById(parent.ParentId)?.Clone() as CorrectionTypeModel : null;
                                }
                        }
                    }
                    // Top-level children are ordered by ascending SelfId, e.g. 5, 2, 9 become 2,
                    // 5, 9.
                    var sorting = CorrectionType.Children.ToList();
                    sorting.Sort((x, y) => { if (x.SelfId > y.SelfId) return 1; else if (x.SelfId == y.SelfId) return 0; else return -1; });
                    CorrectionType.Children = new ObservableCollection<CorrectionTypeModel>(sorting);
                    CorrectionType.SetTreeSelected();
                    selectedMistakeTypes.Clear();
                    // AllTypeCount is the number of selected abilities after SetTreeSelected, so
                    // the tree as built counts as the full selection.
                    CorrectionType.GetAbilities(selectedMistakeTypes, false);
                    AllTypeCount = selectedMistakeTypes.Count;
                    this.NotifyPropertyChanged(nameof(CorrectionType));
                }
            }
            else
            {
                var mistakeTypeGroup = App.SelectedMistakeTypes;
                List<CorrectionMistake> used = new List<CorrectionMistake>();
                foreach (MistakeTypeModel mistakeType in mistakeTypeGroup)
                {
                    foreach (MistakeTypeModel sub in mistakeType.list)
                    {
                        // A sub-type matches source mistakes by its first ability id; sub-types
                        // without occurrences are left out entirely.
                        var mistakes = SourceMistakes.Where(x => sub.ability_ids != null && sub.ability_ids.First() == x.Type.belongId).ToList();
                        if (mistakes != null && mistakes.Any())
                        {
                            MistakeTypeModel addMis = sub.Clone();
                            // AllTypeCount counts premium sub-types as well as the listed ones.
                            AllTypeCount++;
                            addMis.MistakesCount = mistakes.Count;
                            addMis.IsChecked = true;
                            // Whether a sub-type is premium is read from its first matching
                            // occurrence only. TotalPremiumMistakesCount counts premium sub-types,
                            // not occurrences: two premium types with 5 and 3 mistakes give 2.
                            if (mistakes.First().IsPremium)
                            {
                                PremiumMistakTypes.Add(addMis);
                                TotalPremiumMistakesCount = PremiumMistakTypes.Count;
                            }
                            else
                            {
                                // The parent group is cloned into MistakeTypes once per main_id
                                // and starts checked.
                                MistakeTypeModel main = MistakeTypes.Find(a => a.main_id == mistakeType.main_id);
                                if (main == null)
                                {
                                    MistakeTypeModel type = mistakeType.Clone();
                                    type.IsChecked = true;
                                    MistakeTypes.Add(type);
                                    main = type;
                                }
                                int countindex = MistakeTypes.FindIndex(a => a.main_id == mistakeType.main_id);
                                List<MistakeTypeModel> list = MistakeTypes[countindex].list == null ? new List<MistakeTypeModel>() : MistakeTypes[countindex].list.ToList();
                                // A sub-type already present under that main_id keeps its entry
                                // and receives the occurrences; only a new entry adds its id to
                                // selectedMistakeTypes.
                                var subItem = list.Find(a => a.main_id == sub.main_id);
                                if (subItem == null)
                                {
                                    list.Add(addMis);
                                    subItem = addMis;
                                    selectedMistakeTypes.Add(addMis.ability_ids.FirstOrDefault().ToString());
                                    MistakeTypes[countindex].list = list;
                                }
                                List<CorrectionMistake> correctionMistakes = new List<CorrectionMistake>();
                                mistakes.ForEach(x => correctionMistakes.Add(x));
                                subItem.Mistakes = correctionMistakes;
                            }

                        }
                    }
                }
                // Derives group and header states and the selected count from the freshly checked
                // sub-types.
                setMistakeTypeStatus();
            }
            validMistakeTypeModifing = false;
        }

        /// <summary>
        /// Marks each non-premium mistake in the document for the current level and types. It
        /// accepts revisions on its first range and marks the matching merged row as shown. Keys
        /// whose group has gone are skipped.
        /// </summary>
        public override void RenderMistakes(List<CorrectionMistake> mistakes)
        {
            DocumentAssembly d = Globals.ThisAddIn.GetActiveDocumentAssembly();
            // In the Correction view the marking call gets isAll set; without a selected level,
            // All is passed instead.
            bool isAll = false;
            if (SelectedMistakeLevel != null && SelectedMistakeLevel.CategoryID == MistakeCategoryTypes.Correction)
            {
                isAll = true;
            }
            foreach (CorrectionMistake mistake in mistakes)
            {
                if (mistake.IsPremium)
                {
                    continue;
                }
                mistake.DispatchMarkMistake(SelectedMistakeLevel?.CategoryID ?? MistakeCategoryTypes.All, selectedMistakeTypes.ToArray(), isAll, d.Host);
                AcceptRevision(mistake.GetFirstRange(), d);
                string key = GetSameMistakeKey(mistake);
                // The key points into mergedMistakes, so the mistake's own group is flagged; a key
                // whose group has gone (-1) is skipped.
                if (sameMistakeTable.TryGetValue(key, out var index))
                {
                    if (index >= 0 && index < mergedMistakes.Count)
                    {
                        mergedMistakes[index].SetIsShow();
                    }
                }
            }

            // Status, message and level counts are refreshed after every render, whatever was
            // passed in.
            setTaskPanelStatusAndMessage();
        }

        /// <summary>
        /// Adds one batch to the window, below the current rows when fromBottom is set and above
        /// them otherwise, marks it in the document, then trims the window back to
        /// totalRenderLimit. Returns -2 when nothing was added; otherwise, below, the new position
        /// of the row that was last before the append, and above, the index of the last inserted
        /// row. Unlike RenderMistakes it neither accepts revisions nor refreshes the status.
        /// </summary>
        public int RenderMore(bool fromBottom = true)
        {
            List<CorrectionMistake> ls;
            int addMistakesCount, index = -2;
            //从下面开始添加
            if (fromBottom)
            {
                // Takes the rows after the window, at most one batch. Example: 300 rows with
                // renderIndex 0 and 200 already shown leave 100, so 50 are taken starting at
                // position 200.
                addMistakesCount = preRenderMistakes.Count - alreadyRenderCount - renderIndex > batchRenderLimit ? batchRenderLimit : preRenderMistakes.Count - alreadyRenderCount - renderIndex;
                ls = preRenderMistakes.Skip(alreadyRenderCount + renderIndex).Take(addMistakesCount).ToList();           //取前单批数据即可
            }
            else
            {
                // Above the window only the rows before renderIndex are available, at most one
                // batch. Example: renderIndex 70 takes rows 20 to 69, and renderIndex 30 takes
                // rows 0 to 29.
                addMistakesCount = renderIndex > batchRenderLimit ? batchRenderLimit : renderIndex;
                ls = preRenderMistakes.Skip(renderIndex > batchRenderLimit ? renderIndex - batchRenderLimit : 0).Take(addMistakesCount).ToList();           //取前单批数据即可
            }
            if (addMistakesCount == 0)
                return index;
            if (fromBottom)
            {
                index = MistakeList.Count - 1;
                ls.ForEach(m => MistakeList.Add(m));
            }
            else
            {
                // Inserting from the last row back to the first keeps the batch in its original
                // order at the top of the list.
                for (int i = ls.Count; i > 0; i--)
                {
                    MistakeList.Insert(0, ls[i - 1]);
                }
                index = ls.Count - 1;
                renderIndex -= ls.Count;
            }
            // The count grows by the whole batch before trimming, which is what lets the test
            // below see the excess.
            alreadyRenderCount += ls.Count;
            DocumentAssembly d = Globals.ThisAddIn.GetActiveDocumentAssembly();
            bool isAll = false;
            if (SelectedMistakeLevel != null && SelectedMistakeLevel.CategoryID == MistakeCategoryTypes.Correction)
            {
                isAll = true;
            }
            foreach (CorrectionMistake mistake in ls)
            {
                if (mistake.IsPremium)
                {
                    continue;
                }
                mistake.DispatchMarkMistake(SelectedMistakeLevel?.CategoryID ?? MistakeCategoryTypes.All, selectedMistakeTypes.ToArray(), isAll, d.Host);
                string key = GetSameMistakeKey(mistake);
                if (sameMistakeTable.TryGetValue(key, out var mergeIndex))
                {
                    if (mergeIndex >= 0 && mergeIndex < mergedMistakes.Count)
                    {
                        mergedMistakes[mergeIndex].SetIsShow();
                    }
                }
            }
            if (alreadyRenderCount > totalRenderLimit)
            {
                // Trimming below: the window start moves forward by the excess and those rows are
                // removed from the top. Example: 250 rows from renderIndex 0 move renderIndex to
                // 50, remove rows 0 to 49, and turn the returned 199 into 149.
                if (fromBottom)
                {
                    int ind = renderIndex;
                    renderIndex += (alreadyRenderCount - totalRenderLimit);
                    index -= (alreadyRenderCount - totalRenderLimit);
                    alreadyRenderCount = totalRenderLimit;
                    for (int i = ind; i < renderIndex; i++)
                    {
                        MistakeList.Remove(preRenderMistakes[i]);
                    }
                }
                else
                {
                    // When scrolling up, the window start has already moved back by the batch, and
                    // the extra rows are trimmed from the bottom instead.
                    alreadyRenderCount = totalRenderLimit;
                    int count = MistakeList.Count - 1;
                    for (int i = count; i >= totalRenderLimit; i--)
                    {
                        MistakeList.RemoveAt(i);
                    }
                }
            }
            return index;
        }

        /// <summary>
        /// 错误修改处理
        /// </summary>
        /// <param name="mistake"></param>
        /// <param name="_event"></param>
        protected override void ModifiedHandler(CorrectionMistake mistake, CorrectionMistakeModifiedEvents _event)
        {
            DocumentAssembly d = Globals.ThisAddIn.GetActiveDocumentAssembly();
            string key = GetSameMistakeKey(mistake);
            // The end is saved here for the overlap test in the replace branch; range itself is
            // read again after the switch.
            Range range = (Range)mistake.GetFirstRange();
            int end = range.End;
            // A group head is a clone that never enters SourceMistakes, so its index is -1.
            int index = SourceMistakes.IndexOf(mistake);
            sameMistakeTable.TryGetValue(key, out var mergeIndex);
            try
            {
                switch (_event)
                {
                    case CorrectionMistakeModifiedEvents.FixMistake:
                        // Fixing and unfixing both close a group once no occurrences remain in it:
                        // the group is hidden and counted as corrected.
                        if (sameMistakeTable.TryGetValue(key, out mergeIndex))
                        {
                            if (mergedMistakes[mergeIndex].MistakeList.Count == 0)
                            {
                                mergedMistakes[mergeIndex].IsShow = false;
                                mergedMistakes[mergeIndex].IsCorrect = true;
                            }
                        }
                        break;
                    case CorrectionMistakeModifiedEvents.SelectedReplaceSuggestion:
                        if (sameMistakeTable.TryGetValue(key, out mergeIndex))
                        {
                            // The occurrence goes back into its group and is hidden, and the group
                            // recomputes its corrected and shown state from its members.
                            mergedMistakes[mergeIndex].AddMistake(mistake);
                            mistake.IsShow = false;
                            mergedMistakes[mergeIndex].SetIsCorrect();
                            mergedMistakes[mergeIndex].SetIsShow();
                        }
                        // Only the next entry in SourceMistakes is checked: if it starts at or
                        // before this mistake's saved end, its mark is removed and its start moves
                        // to that end. Example: this mistake ended at 15 and the next spans 13 to
                        // 20, so the next becomes 15 to 20.
                        if (index + 1 < SourceMistakes.Count)
                        {
                            CorrectionMistake nextMistake = SourceMistakes[index + 1];
                            Range nextRange = (Range)nextMistake.GetFirstRange();
                            if (nextRange.Start <= end)
                            {
                                nextMistake.UnmarkMistake();
                                nextRange.SetRange(end, nextRange.End);
                                nextMistake.SetRanges(new Type[] { typeof(Range) }, new object[] { nextRange });
                            }
                        }
                        break;
                    case CorrectionMistakeModifiedEvents.UnfixMistake:
                        if (sameMistakeTable.TryGetValue(key, out mergeIndex))
                        {
                            if (mergedMistakes[mergeIndex].MistakeList.Count == 0)
                            {
                                mergedMistakes[mergeIndex].IsShow = false;
                                mergedMistakes[mergeIndex].IsCorrect = true;
                            }
                        }
                        break;
                    // Ignoring one occurrence removes it from its merged group and from the
                    // source. The list row goes away only when no other source mistake has the
                    // same type id, confidence, word and first suggestion. The row is found by its
                    // key, its group leaves mergedMistakes so that no switch lists it again, and the
                    // key table is then rebuilt because the later groups have shifted.
                    case CorrectionMistakeModifiedEvents.SelectedIgnoreToNext:
                        if (sameMistakeTable.TryGetValue(key, out mergeIndex))
                        {
                            mergedMistakes[mergeIndex].MistakeList.Remove(mistake);
                            SourceMistakes.Remove(mistake);
                            int count = SourceMistakes.ToList().Where(x => x.Type.id == mistake.Type.id && x.Confidence == mistake.Confidence && x.Word == mistake.Word && (x.Suggestions.FirstOrDefault() == mistake.Suggestions.FirstOrDefault())).Count();
                            if (count == 0)
                            {
                                // When no listed row has the key, Remove receives null and the
                                // list is left unchanged.
                                MistakeList.Remove(MistakeList.FirstOrDefault(x => GetSameMistakeKey(x) == key));
                                mergedMistakes.RemoveAt(mergeIndex);
                                UpdateSameMistakeTable();
                            }
                        }
                        break;
                    case CorrectionMistakeModifiedEvents.IgnoreMistake:
                        // Ignoring returns before revisions are accepted, the status is refreshed
                        // or the selection is moved.
                        return;
                }
                // For every other event the revisions on the first range are accepted, the status
                // is refreshed, and the Word selection collapses to the end of the range, read now
                // rather than the saved end.
                AcceptRevision(mistake.GetFirstRange(), d);
                setTaskPanelStatusAndMessage();
                Microsoft.Office.Interop.Word.Document doc = d.CurrentDocument;
                object start = range.End;
                object end1 = range.End;
                Range nearbyRange = doc.Range(ref start, ref end1);
                nearbyRange.Select();
            }
            catch (Exception ex)
            {
                // Any exception is logged and swallowed, so the publisher of the event never sees
                // it.
                Log.Error(ex, ex.Message);
            }
        }

        /// <summary>
        /// 设置状态标签和完成消息
        /// </summary>
        protected override void setTaskPanelStatusAndMessage()
        {
            // An empty source always means Undone with its own message; otherwise any shown source
            // occurrence means Done with an empty message.
            if (SourceMistakes.Any())
            {
                var sourceMistakesList = SourceMistakes.ToList();
                List<CorrectionMistake> totalMistake = sourceMistakesList.Where(x => x.IsShow).ToList();
                if (!totalMistake.Any())
                {
                    // No source occurrence is shown at this point, so the last test always holds
                    // and one of the three messages is always set: no types found, no source
                    // mistake of a selected type, or nothing at the selected level.
                    if (allTypeCount == 0)
                    {
                        Message = "所选错误类型下暂无错误";
                    }
                    else if (allTypeCount > 0 && sourceMistakesList.Where(x => selectedMistakeTypes.Contains(x.Type.belongId.ToString())).Count() == 0)
                    {
                        Message = "未选择错误类型";
                    }
                    else if (sourceMistakesList.Where(x => x.Confidence == SelectedMistakeLevel.CategoryID && x.IsShow).Count() == 0)
                    {
                        Message = "所选错误级别暂无错误";
                    }
                    Status = TaskPanelStatusEum.Undone;
                }
                else
                {
                    Message = string.Empty;
                    Status = TaskPanelStatusEum.Done;
                }
            }
            else
            {
                Message = "暂无错误";
                Status = TaskPanelStatusEum.Undone;
            }
            setMistakeCategoriesItemsCount();
        }

        /// <summary>
        /// 设置错误级别汇总项目数
        /// </summary>
        protected override void setMistakeCategoriesItemsCount()
        {
            // Every level is reset first, so levels without occurrences read zero.
            MistakeLevels.ToList().ForEach(x => x.ItemCount = 0);
            int sum = 0;
            int correctCount = 0;
            foreach (CorrectionMistake item in SourceMistakes)
            {
                // Only uncorrected occurrences of a selected type count, each under the enabled
                // level matching its confidence; an occurrence whose level is disabled counts
                // nowhere, not even in All. Corrected occurrences count toward Correction whatever
                // their type. Example: 3 high, 2 low with low disabled, and 1 corrected give High
                // 3, All 3, Correction 1.
                if (!item.IsCorrect && selectedMistakeTypes.Contains(item.Type.belongId.ToString()))
                {
                    CorrectionCategoryModel ccm = MistakeLevels.ToList().Where(x => x.CategoryID == item.Confidence && x.IsEnabled).FirstOrDefault();
                    if (ccm == null)
                    {
                        continue;
                    }
                    ccm.ItemCount++;
                    sum++;
                }
                if (item.IsCorrect) correctCount++;
            }
            // All and Correction are written by position, so MistakeLevels must keep them first
            // and last.
            MistakeLevels[0].ItemCount = sum;
            MistakeLevels[MistakeLevels.Count - 1].ItemCount = correctCount;
        }

        /// <summary>
        /// 判定前后标记错误，用于切换标记错误计数
        /// </summary>
        /// <returns></returns>
        protected override void CheckSelectIndex(out List<CorrectionMistake> totalMistake, out List<CorrectionMistake> shownMistakes, out CorrectionMistake checkedMistake)
        {
            // In the Correction view indexes refer to SourceMistakes, and otherwise to MistakeList.
            // SelectIndex is clamped to the first or last shown mistake when it falls outside that
            // list.
            base.CheckSelectIndex(out totalMistake, out shownMistakes, out checkedMistake);

            // All three must exist; otherwise the base results are returned unchanged.
            if (SelectedMistakeLevel != null && SourceMistakes != null && MistakeList != null)
            {
                //筛选出这一次渲染的错误
                shownMistakes = GetMistakeList(findInSource: SelectedMistakeLevel.CategoryID == MistakeCategoryTypes.Correction, selectPart: true);
                totalMistake = SelectedMistakeLevel.CategoryID == MistakeCategoryTypes.Correction ? SourceMistakes.ToList() : MistakeList.ToList();
                // The checked row is the first shown one whose IsChecked is true, or null when
                // there is none.
                checkedMistake = shownMistakes.Find(x => x.IsChecked == true);
                // With nothing shown, SelectIndex is left as it is.
                if (shownMistakes.Count == 0)
                {
                    return;
                }
                // Assigning SelectIndex goes through the setter, which also selects the
                // MistakeList row at that index when it is in range.
                if (SelectIndex < 0)
                {
                    SelectIndex = totalMistake.IndexOf(shownMistakes.First());
                }
                if (SelectIndex >= totalMistake.Count)
                {
                    SelectIndex = totalMistake.IndexOf(shownMistakes.Last());
                }
            }
        }
        #endregion

        #region 公共方法


        /// <summary>
        /// 下一个错误
        /// </summary>
        public override void NextMistake(SelectMistakeSource source = SelectMistakeSource.Direct)
        {
            CheckSelectIndex(out List<CorrectionMistake> totalMistake, out List<CorrectionMistake> shownMistakes, out CorrectionMistake checkedMistake);

            // A checked group with several occurrences steps through its own occurrences before
            // the panel moves on to another row.
            if (checkedMistake != null && checkedMistake.MistakeList.Count > 1 && checkedMistake.SelectIndex + 1 < checkedMistake.MistakeList.Count)
            {
                checkedMistake.NextMistake();
                return;
            }
            // Picks the nearest shown index after SelectIndex; with none after it, falls back to
            // the nearest shown index before it, a fallback mouse clicks skip. Example: shown at
            // 2, 5 and 9, SelectIndex 5 gives 9 and SelectIndex 9 gives 5.
            List<int> gt = new List<int>();
            List<int> lt = new List<int>();
            foreach (var m in shownMistakes)
            {
                var index = totalMistake.IndexOf(m);
                if (index > SelectIndex)
                {
                    gt.Add(index);
                }
                if (source != SelectMistakeSource.MouseClick)
                {
                    if (index < SelectIndex)
                    {
                        lt.Add(index);
                    }
                }
            }
            if (gt.Any())
            {
                SelectIndex = gt.Min();
            }
            else if (lt.Any())
            {
                SelectIndex = lt.Max();
            }
        }

        /// <summary>
        /// 上一个错误
        /// </summary>
        public override void PrevMistake(SelectMistakeSource source = SelectMistakeSource.Direct)
        {
            CheckSelectIndex(out List<CorrectionMistake> totalMistake, out List<CorrectionMistake> shownMistakes, out CorrectionMistake checkedMistake);
            // A checked group steps back through its own occurrences first unless it is already on
            // its first one.
            if (checkedMistake != null && checkedMistake.MistakeList.Count > 1 && checkedMistake.SelectIndex > 0)
            {
                checkedMistake.PrevMistake();
                return;
            }
            // Moves to the shown row before the checked one; without a checked row IndexOf gives
            // -1, the index becomes -2, and nothing changes. The new SelectIndex is a MistakeList
            // position.
            int index = shownMistakes.IndexOf(checkedMistake) - 1;
            if (index >= 0)
            {
                SelectIndex = MistakeList.IndexOf(shownMistakes[index]);
            }
        }

        /// <summary>
        /// 来自Word中的鼠标点击可触发更新标记错误
        /// </summary>
        public override bool SelectMistake(CorrectionMistake mistake, SelectMistakeSource source = SelectMistakeSource.Direct)
        {
            bool found = false;
            // Only mouse clicks in Word that come with a mistake are handled; every other call
            // returns false.
            if (source == SelectMistakeSource.MouseClick && mistake != null)
            {
                Word.Range range = mistake.GetFirstRange() as Word.Range;
                // The click must fall inside some source occurrence; the visible rows are searched
                // first, and a hit there simply selects that row.
                var correctionMistakeInSource = SourceMistakes.Where(x => x.InRange(range.Start, range.End) != null).FirstOrDefault();
                if (correctionMistakeInSource != null)
                {
                    var correctionMistakeInList = MistakeList.Where(x => x.InRange(range.Start, range.End) != null).FirstOrDefault();
                    if (correctionMistakeInList != null)
                    {
                        SelectIndex = MistakeList.IndexOf(correctionMistakeInList);
                        found = true;
                    }
                    else
                    {
                        // A hit outside the window rebuilds it starting at that row: one batch
                        // from its position, renderIndex set there and the marks redrawn. Example:
                        // a hit at position 120 shows rows 120 to 169 with alreadyRenderCount 50.
                        // SelectIndex is not changed in this branch.
                        var correctionMistakeInPreList = preRenderMistakes.Where(x => x.InRange(range.Start, range.End) != null).FirstOrDefault();
                        if (correctionMistakeInPreList != null)
                        {
                            MistakeList.Clear();
                            int index = preRenderMistakes.IndexOf(correctionMistakeInPreList);
                            preRenderMistakes.Skip(index).Take(batchRenderLimit).ToList().ForEach(prm => MistakeList.Add(prm));
                            found = true;
                            renderIndex = index;
                            alreadyRenderCount = MistakeList.Count;
                            RenderMistakes(MistakeList.ToList());
                        }
                        else
                        {
                            Log.Error("mistake range not found in preRenderMistakes");
                        }
                    }
                }
            }
            return found;
        }
        #endregion
    }
}
