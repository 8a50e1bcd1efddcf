/*
 * Runs the label printer setup window. It finds the named print queue and loads that printer
 * model's size limits and option lists. It reads the queue's current paper and printer-data values
 * into selected indexes, and writes them back on Apply or OK. Paper size is held in millimetres in
 * Width and Height and shown as both mm and inch text, but only the text of the active unit feeds
 * those fields. Every input change sets isChangedValue and recomputes whether OK and Apply are
 * enabled, and option changes also refresh the overlay flags. The queue lookup must run before the
 * paper and queue reads, since both use PrinterManager and the spec lists it fills.
 */
using LabelSetup.Enum;
using LabelSetup.RegistoryInfo;
using LabelSetup.Util;
using PrinterPaperUtility.Enum;
using PrinterPaperUtility.PrinterSpec;
using PrinterPaperUtility.Win32Spooler;
using Reactive.Bindings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Printing;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Input;
using static PrinterPaperUtility.Win32Spooler.PrinterManager;

namespace LabelSetup.ViewModel
{
    public class MainWindowViewModel
    {
        /// <summary>
        /// Chosen paper size in millimetres. SetWidthHeight sets it from a form size, and valid
        /// text in the active unit sets it too; Apply passes it to SetUserDefinedPaper.
        /// </summary>
        private double Width;
        private double Height;
        /// <summary>
        /// Comes from the model spec and is passed to TopSearch.GetProperty when the stored
        /// TopSearch value is mapped to a list entry.
        /// </summary>
        private bool Is300Dpi;

        public ICommand CancelCommand { get; private set; }
        public ICommand ApplyCommand { get; private set; }
        public ICommand OkCommand { get; private set; }
        public ICommand MenuItemUnitsMmClickCommand { get; private set; }
        public ICommand MenuItemUnitsInchClickCommand { get; private set; }
        public ICommand OpenAddDeletePaperWindowCommand { get; private set; }
        /// <summary>
        /// Forms reported by the queue. SelectedPaperSizeIndex points into this list, and an index
        /// of -1 or one past its end disables OK and Apply.
        /// </summary>
        public ReactivePropertySlim<List<FormInfo1>> FormInfoList { get; set; } = new ReactivePropertySlim<List<FormInfo1>>(new List<FormInfo1>());
        public ReactivePropertySlim<int> SelectedPaperSizeIndex { get; set; } = new ReactivePropertySlim<int>();
        public ReactivePropertySlim<string> MmWidth { get; set; } = new ReactivePropertySlim<string>("0.0");
        public ReactivePropertySlim<string> MmHeight { get; set; } = new ReactivePropertySlim<string>("0.0");
        /// <summary>
        /// Range-check results for the mm text. The mm handlers set them, and
        /// EnableApplyButtonIfValid reads them only while mm is the active unit.
        /// </summary>
        private bool IsMmWidthValid = true;
        private bool IsMmHeightValid = true;

        public ReactivePropertySlim<string> InchWidth { get; set; } = new ReactivePropertySlim<string>("0.0");
        public ReactivePropertySlim<string> InchHeight { get; set; } = new ReactivePropertySlim<string>("0.0");
        /// <summary>
        /// Range-check results for the inch text. EnableApplyButtonIfValid reads them only while
        /// inch is the active unit.
        /// </summary>
        private bool IsInchWidthValid = true;
        private bool IsInchHeightValid = true;

        /// <summary>
        /// Limits in millimetres from the model spec. The inch handlers divide them by 25.4 and
        /// round to two decimals before comparing.
        /// </summary>
        public ReactivePropertySlim<double> MaxWidth { get; set; } = new ReactivePropertySlim<double>();
        public ReactivePropertySlim<double> MinWidth { get; set; } = new ReactivePropertySlim<double>();
        public ReactivePropertySlim<double> MaxHeight { get; set; } = new ReactivePropertySlim<double>();
        public ReactivePropertySlim<double> MinHeight { get; set; } = new ReactivePropertySlim<double>();
        public ReactivePropertySlim<double> DefaultWidth { get; set; } = new ReactivePropertySlim<double>(72);
        public ReactivePropertySlim<bool> IsUnitsMm { get; set; } = new ReactivePropertySlim<bool>(true);
        public ReactivePropertySlim<bool> IsOkButtonEnabled { get; set; } = new ReactivePropertySlim<bool>(true);
        public ReactivePropertySlim<bool> IsApplyButtonEnabled { get; set; } = new ReactivePropertySlim<bool>(true);
        public ReactivePropertySlim<bool> IsUserDefinedPaper { get; set; } = new ReactivePropertySlim<bool>(false);
        /// <summary>
        /// True when something has changed since the last Apply. It gates Apply but not OK; the
        /// change handlers set it, and Apply clears it as its last step.
        /// </summary>
        public bool isChangedValue { get; set; } = true;
        /// <summary>
        /// Each option list comes from the model spec and is paired with a selected index. Apply
        /// casts the chosen entry to int and writes it as printer data, except TopSearch, which
        /// goes through GetRegistryValue.
        /// </summary>
        public ReactivePropertySlim<List<PaperCutterPageType.Property>> PaperCutterPageTypeList { get; set; } = new ReactivePropertySlim<List<PaperCutterPageType.Property>>(new List<PaperCutterPageType.Property>());
        public ReactivePropertySlim<int> SelectedPaperCutterPageTypeIndex { get; set; } = new ReactivePropertySlim<int>();

        public ReactivePropertySlim<List<PaperCutterDocType.Property>> PaperCutterDocTypeList { get; set; } = new ReactivePropertySlim<List<PaperCutterDocType.Property>>(new List<PaperCutterDocType.Property>());
        public ReactivePropertySlim<int> SelectedPaperCutterDocTypeIndex { get; set; } = new ReactivePropertySlim<int>();

        public ReactivePropertySlim<List<TopSearch.Property>> TopSearchList { get; set; } = new ReactivePropertySlim<List<TopSearch.Property>>(new List<TopSearch.Property>());
        public ReactivePropertySlim<int> SelectedTopSearchIndex { get; set; } = new ReactivePropertySlim<int>();

        public ReactivePropertySlim<List<PrintDensity.Property>> PrintDensityList { get; set; } = new ReactivePropertySlim<List<PrintDensity.Property>>(new List<PrintDensity.Property>());
        public ReactivePropertySlim<int> SelectedPrintDensityIndex { get; set; } = new ReactivePropertySlim<int>();

        public ReactivePropertySlim<List<PrintSpeed.Property>> PrintSpeedList { get; set; } = new ReactivePropertySlim<List<PrintSpeed.Property>>(new List<PrintSpeed.Property>());
        public ReactivePropertySlim<int> SelectedPrintSpeedIndex { get; set; } = new ReactivePropertySlim<int>();

        public ReactivePropertySlim<List<PaperRotation.Property>> PaperRotationList { get; set; } = new ReactivePropertySlim<List<PaperRotation.Property>>(new List<PaperRotation.Property>());
        public ReactivePropertySlim<int> SelectedPaperRotationIndex { get; set; } = new ReactivePropertySlim<int>();

        /// <summary>
        /// The width and height flags follow the mouse handlers. UpdatePreviewImage recomputes the
        /// rest, so a flag is true only when its value is the current selection.
        /// </summary>
        public ReactivePropertySlim<bool> IsOverlayWidth { get; set; } = new ReactivePropertySlim<bool>(false);
        public ReactivePropertySlim<bool> IsOverlayHeight { get; set; } = new ReactivePropertySlim<bool>(false);
        public ReactivePropertySlim<bool> IsOverlayRotate0 { get; set; } = new ReactivePropertySlim<bool>(false);
        public ReactivePropertySlim<bool> IsOverlayRotate90 { get; set; } = new ReactivePropertySlim<bool>(false);
        public ReactivePropertySlim<bool> IsOverlayRotate180 { get; set; } = new ReactivePropertySlim<bool>(false);
        public ReactivePropertySlim<bool> IsOverlayRotate270 { get; set; } = new ReactivePropertySlim<bool>(false);
        public ReactivePropertySlim<bool> IsOverlayTopSearch3mm { get; set; } = new ReactivePropertySlim<bool>(false);
        public ReactivePropertySlim<bool> IsOverlayTopSearch10mm { get; set; } = new ReactivePropertySlim<bool>(false);
        public ReactivePropertySlim<bool> IsOverlayTopSearch11mm { get; set; } = new ReactivePropertySlim<bool>(false);
        public ReactivePropertySlim<bool> IsOverlayDocumentFullCut { get; set; } = new ReactivePropertySlim<bool>(false);
        public ReactivePropertySlim<bool> IsOverlayDocumentNoCut { get; set; } = new ReactivePropertySlim<bool>(false);
        public ReactivePropertySlim<bool> IsOverlayDocumentPartialCut { get; set; } = new ReactivePropertySlim<bool>(false);
        public ReactivePropertySlim<bool> IsOverlayDocumentTearOff { get; set; } = new ReactivePropertySlim<bool>(false);
        public ReactivePropertySlim<bool> IsOverlayPageFullCut { get; set; } = new ReactivePropertySlim<bool>(false);
        public ReactivePropertySlim<bool> IsOverlayPageNoCut { get; set; } = new ReactivePropertySlim<bool>(false);
        public ReactivePropertySlim<bool> IsOverlayPagePartialCut { get; set; } = new ReactivePropertySlim<bool>(false);

        /// <summary>
        /// Model's fallback paper name. It is used when the queue's default form is not in the
        /// list, or when the selected paper index is negative.
        /// </summary>
        private string DefaultPaperName = "";
        private PrinterManager PrinterManager;
        private StarPrinterModel PrinterModel;
        /// <summary>
        /// Millimetres per inch, used for every mm/inch conversion.
        /// </summary>
        private const double Inch = 25.4;

        /// <summary>
        /// Order matters. The settings give the unit, the queue lookup sets PrinterManager, the
        /// limits and the option lists, and only then can the paper and queue reads pick indexes
        /// into those lists. The change handlers are attached after these reads; later changes,
        /// including those from Apply and the add/delete window, go through them.
        /// </summary>
        public MainWindowViewModel(string queueName)
        {
            InitializeProperties();
            GetSpecificPrinterQueue(queueName);
            ReadPaperSettings();
            ReadQueueSettings();

            // Changing the paper selection reloads that form's size into both unit texts and
            // re-checks whether the form is user defined.
            SelectedPaperSizeIndex.DistinctUntilChanged().Subscribe(_ =>
            {
                SelectPaperSize();
            });

            ApplyCommand = new DelegateCommand(() =>
            {
                Apply();
            });

            // Apply runs first, so the window closes only after the writes have returned.
            OkCommand = new DelegateCommand(() =>
            {
                Apply();
                Application.Current.MainWindow.Close();
            });

            CancelCommand = new DelegateCommand(() =>
            {
                Application.Current.MainWindow.Close();
            });

            // Saves the unit choice and rewrites the mm text from Width and Height. The fields now
            // shown therefore reflect the last accepted size, not text typed in the other unit.
            MenuItemUnitsMmClickCommand = new DelegateCommand(() =>
            {
                IsUnitsMm.Value = true;
                Properties.Settings.Default.IsUnitsMm = true;
                Properties.Settings.Default.Save();
                MmWidth.Value = Width.ToString("F" + 1.ToString());
                MmHeight.Value = Height.ToString("F" + 1.ToString());
            });

            // Same as the mm command, but for inches: a Width of 72.0 becomes 72.0 / 25.4 =
            // 2.834..., shown as "2.83".
            MenuItemUnitsInchClickCommand = new DelegateCommand(() =>
            {
                IsUnitsMm.Value = false;
                Properties.Settings.Default.IsUnitsMm = false;
                Properties.Settings.Default.Save();
                InchWidth.Value = Math.Round(Width / Inch, 2).ToString("F" + 2.ToString());
                InchHeight.Value = Math.Round(Height / Inch, 2).ToString("F" + 2.ToString());
            });

            OpenAddDeletePaperWindowCommand = new DelegateCommand(() =>
            {
                OpenAddDeletePaper();
            });

            // Checks the mm width text against the spec range in either unit, but copies it into
            // Width only in mm mode, rounded to one decimal. Out-of-range or non-numeric text
            // marks the field invalid and leaves Width unchanged.
            MmWidth.DistinctUntilChanged().Subscribe(width =>
            {
                isChangedValue = true;
                if (width.IsNumeric())
                {
                    var value = width.ToNumeric();
                    if (value < MinWidth.Value || MaxWidth.Value < value)
                    {
                        IsMmWidthValid = false;
                        EnableApplyButtonIfValid();
                        return;
                    }
                    else
                    {
                        if (IsUnitsMm.Value)
                        {
                            Width = value.ToRoundDecimal(1);
                        }
                        IsMmWidthValid = true;
                        EnableApplyButtonIfValid();
                        return;
                    }
                }
                else
                {
                    IsMmWidthValid = false;
                    EnableApplyButtonIfValid();
                    return;
                }
            });

            // Same rules as the mm width, checked against the height limits.
            MmHeight.DistinctUntilChanged().Subscribe(height =>
            {
                isChangedValue = true;
                if (height.IsNumeric())
                {
                    var value = height.ToNumeric();
                    if (value < MinHeight.Value || MaxHeight.Value < value)
                    {
                        IsMmHeightValid = false;
                        EnableApplyButtonIfValid();
                        return;
                    }
                    else
                    {
                        if (IsUnitsMm.Value)
                        {
                            Height = value.ToRoundDecimal(1);
                        }
                        IsMmHeightValid = true;
                        EnableApplyButtonIfValid();
                        return;
                    }
                }
                else
                {
                    IsMmHeightValid = false;
                    EnableApplyButtonIfValid();
                    return;
                }
            });
            // Converts the limits to inches before comparing; for example, a MinWidth of 25.4 mm
            // gives 1.00. A value in range is stored back as millimetres, but only in inch mode.
            InchWidth.DistinctUntilChanged().Subscribe(width =>
            {
                isChangedValue = true;
                if (width.IsNumeric())
                {
                    var value = width.ToNumeric();
                    double minWidth = (MinWidth.Value / Inch).ToRoundDecimal(2);
                    double maxWidth = (MaxWidth.Value / Inch).ToRoundDecimal(2);
                    if (value < minWidth || maxWidth < value)
                    {
                        IsInchWidthValid = false;
                        EnableApplyButtonIfValid();
                        return;
                    }
                    else
                    {
                        if (!IsUnitsMm.Value)
                        {
                            // Width is rebuilt from the two-decimal inch value, so "2.83" gives
                            // 71.882 mm rather than 72.0.
                            Width = value.ToRoundDecimal(2) * Inch;
                        }
                        IsInchWidthValid = true;
                        EnableApplyButtonIfValid();
                        return;
                    }
                }
                else
                {
                    IsInchWidthValid = false;
                    EnableApplyButtonIfValid();
                    return;
                }
            });

            // Same rules as the inch width, checked against the height limits.
            InchHeight.DistinctUntilChanged().Subscribe(height =>
            {
                isChangedValue = true;
                if (height.IsNumeric())
                {
                    var value = height.ToNumeric();
                    double minHeight = (MinHeight.Value / Inch).ToRoundDecimal(2);
                    double maxHeight = (MaxHeight.Value / Inch).ToRoundDecimal(2);
                    if (value < minHeight || maxHeight < value)
                    {
                        IsInchHeightValid = false;
                        EnableApplyButtonIfValid();
                        return;
                    }
                    else
                    {
                        if (!IsUnitsMm.Value)
                        {
                            Height = value.ToRoundDecimal(2) * Inch;
                        }
                        IsInchHeightValid = true;
                        EnableApplyButtonIfValid();
                        return;
                    }
                }
                else
                {
                    IsInchHeightValid = false;
                    EnableApplyButtonIfValid();
                    return;
                }
            });

            // Each option change marks the dialog as changed, refreshes the button state and
            // recomputes the overlay flags.
            SelectedPaperCutterPageTypeIndex.DistinctUntilChanged().Subscribe(_ =>
            {
                isChangedValue = true;
                EnableApplyButtonIfValid();
                UpdatePreviewImage();
            });

            SelectedPaperCutterDocTypeIndex.DistinctUntilChanged().Subscribe(_ =>
            {
                isChangedValue = true;
                EnableApplyButtonIfValid();
                UpdatePreviewImage();
            });

            SelectedTopSearchIndex.DistinctUntilChanged().Subscribe(_ =>
            {
                isChangedValue = true;
                EnableApplyButtonIfValid();
                UpdatePreviewImage();
            });

            SelectedPrintDensityIndex.DistinctUntilChanged().Subscribe(_ =>
            {
                isChangedValue = true;
                EnableApplyButtonIfValid();
                UpdatePreviewImage();
            });

            SelectedPrintSpeedIndex.DistinctUntilChanged().Subscribe(_ =>
            {
                isChangedValue = true;
                EnableApplyButtonIfValid();
                UpdatePreviewImage();
            });

            SelectedPaperRotationIndex.DistinctUntilChanged().Subscribe(_ =>
            {
                isChangedValue = true;
                EnableApplyButtonIfValid();
                UpdatePreviewImage();
            });
        }

        /// <summary>
        /// The hover handlers only toggle the size overlay flags; they have no effect on validation
        /// or on the buttons.
        /// </summary>
        public void OnMouseEnterWidth()
        {
            IsOverlayWidth.Value = true;
        }

        public void OnMouseLeaveWidth()
        {
            IsOverlayWidth.Value = false;
        }

        public void OnMouseEnterHeight()
        {
            IsOverlayHeight.Value = true;
        }

        public void OnMouseLeaveHeight()
        {
            IsOverlayHeight.Value = false;
        }

        /// <summary>
        /// Scans the queues of the default print server for an exact, case-sensitive name match. If
        /// several queues match, the last one sets PrinterManager and PrinterModel.
        /// </summary>
        private void GetSpecificPrinterQueue(string queueName)
        {
            PrintServer server = new PrintServer();
            PrintQueueCollection queues = server.GetPrintQueues();

            foreach (var queue in queues)
            {
                if (queue.Name.Equals(queueName))
                {
                    PrinterManager = new PrinterManager(queue);
                    PrinterModel = PrinterSpec.DetectModelByPrintQueue(queue);
                }
            }

            // The limits, default paper name, option lists and Is300Dpi all come from the model
            // spec. When the model has no entry, they keep their initial values.
            if (PrinterSpec.SpecDictionary.ContainsKey(PrinterModel))
            {
                MaxWidth.Value = PrinterSpec.SpecDictionary[PrinterModel].MaximumPrintableWidth;
                MinWidth.Value = PrinterSpec.SpecDictionary[PrinterModel].MinimumPribtaleWidth;
                MaxHeight.Value = PrinterSpec.SpecDictionary[PrinterModel].MaximumPrintableHeigjht;
                MinHeight.Value = PrinterSpec.SpecDictionary[PrinterModel].MinimumPrintableHeight;
                DefaultWidth.Value = PrinterSpec.SpecDictionary[PrinterModel].DefaultPrintableWidth;
                DefaultPaperName = PrinterSpec.SpecDictionary[PrinterModel].DefaultPaperName;
                PaperCutterPageTypeList.Value = PrinterSpec.SpecDictionary[PrinterModel].PaperCutterPageTypeProperties;
                PaperCutterDocTypeList.Value = PrinterSpec.SpecDictionary[PrinterModel].PaperCutterPageDocProperties;
                TopSearchList.Value = PrinterSpec.SpecDictionary[PrinterModel].TopSearchProperties;
                PrintDensityList.Value = PrinterSpec.SpecDictionary[PrinterModel].PrintDensityProperties;
                PrintSpeedList.Value = PrinterSpec.SpecDictionary[PrinterModel].PrintSpeedProperties;
                PaperRotationList.Value = PrinterSpec.SpecDictionary[PrinterModel].PaperRotationProperties;
                Is300Dpi = PrinterSpec.SpecDictionary[PrinterModel].Is300Dpi;
            }
        }

        /// <summary>
        /// Chooses the selection in priority order: the queue's default form, then the model's
        /// default paper name, then the first form. When the index changes after the handlers are
        /// attached, SelectPaperSize also runs and updates IsUserDefinedPaper.
        /// </summary>
        private void ReadPaperSettings()
        {
            FormInfoList.Value = new List<FormInfo1>();
            var defaultFormName = PrinterManager.GetDefaultPaperName();
            var formList = PrinterManager.GetFormInfoList();
            FormInfoList.Value = formList;

            // ペーパーリストが0個の場合はMmWidth, MmHeight, InchWidth, InchHeightを全て0にして終了
            if (formList.Count == 0)
            {
                MmWidth.Value = 0.0.ToString("F" + 1.ToString());
                MmHeight.Value = 0.0.ToString("F" + 1.ToString());
                InchWidth.Value = 0.0.ToString("F" + 2.ToString());
                InchHeight.Value = 0.0.ToString("F" + 2.ToString());
                return;
            }

            int i = 0;
            foreach (var form in formList)
            {
                // Compares names exactly. The counter i tracks the position, so the index matches
                // the form's place in FormInfoList.
                if (form.pName.Equals(defaultFormName))
                {
                    SelectedPaperSizeIndex.Value = i;
                    SetWidthHeight(form.Size.width, form.Size.height);
                    return;
                }
                i++;
            }

            i = 0;
            foreach (var form in formList)
            {
                if (form.pName.Equals(DefaultPaperName))
                {
                    SelectedPaperSizeIndex.Value = i;
                    SetWidthHeight(form.Size.width, form.Size.height);
                    return;
                }
                i++;
            }

            // No name matched, so the first form is used.
            SelectedPaperSizeIndex.Value = 0;
            var item = FormInfoList.Value[0];
            SetWidthHeight(item.Size.width, item.Size.height);
            return;
        }

        /// <summary>
        /// Converts each stored printer-data value with GetEnumValueOrDefault and finds its
        /// position in the matching spec list with EnumHelper.GetEnumIndex. Indexes, not values,
        /// are what the selection properties hold and what Apply reads back.
        /// </summary>
        private void ReadQueueSettings()
        {
            int type = PrinterManager.GetPrinterData("PaperCutterPageType");
            SelectedPaperCutterPageTypeIndex.Value = EnumHelper.GetEnumIndex(type.GetEnumValueOrDefault<PaperCutterPageType.Property>(), PaperCutterPageTypeList.Value);

            int doc = PrinterManager.GetPrinterData("PaperCutterDocType");
            SelectedPaperCutterDocTypeIndex.Value = EnumHelper.GetEnumIndex(doc.GetEnumValueOrDefault<PaperCutterDocType.Property>(), PaperCutterDocTypeList.Value);

            var topSearch = TopSearch.GetProperty(PrinterManager.GetPrinterData("TopSearch"), Is300Dpi);
            SelectedTopSearchIndex.Value = EnumHelper.GetEnumIndex(topSearch, TopSearchList.Value);

            int printDensity = PrinterManager.GetPrinterData("PrintDensity");
            SelectedPrintDensityIndex.Value = EnumHelper.GetEnumIndex(printDensity.GetEnumValueOrDefault<PrintDensity.Property>(), PrintDensityList.Value);

            int printSpeed = PrinterManager.GetPrinterData("PrintSpeed");
            SelectedPrintSpeedIndex.Value = EnumHelper.GetEnumIndex(printSpeed.GetEnumValueOrDefault<PrintSpeed.Property>(), PrintSpeedList.Value);

            // Rotation has no stored value of its own. It is rebuilt from VerticalMount and the
            // queue's print orientation, the same two settings that Apply splits it into.
            var verticalMount = PrinterManager.GetPrinterData("VerticalMount").GetEnumValueOrDefault<VerticalMount.Property>();
            var paperOrientation = PrinterManager.GetPrintOrientation().GetEnumValueOrDefault<PaperOrientation.Property>();
            SelectedPaperRotationIndex.Value = EnumHelper.GetEnumIndex(PaperRotation.GetPaperRotation(verticalMount, paperOrientation), PaperRotationList.Value);

            // Called directly because, during construction, the option handlers that would refresh
            // the overlays are not attached yet.
            UpdatePreviewImage();
        }

        /// <summary>
        /// Each flag compares the selected list entry with one enum value. Every selected index
        /// must lie inside its list, since the lists are indexed directly.
        /// </summary>
        private void UpdatePreviewImage()
        {
            IsOverlayRotate0.Value = PaperRotationList.Value[SelectedPaperRotationIndex.Value] == PaperRotation.Property.Degree0;
            IsOverlayRotate90.Value = PaperRotationList.Value[SelectedPaperRotationIndex.Value] == PaperRotation.Property.Degree90;
            IsOverlayRotate180.Value = PaperRotationList.Value[SelectedPaperRotationIndex.Value] == PaperRotation.Property.Degree180;
            IsOverlayRotate270.Value = PaperRotationList.Value[SelectedPaperRotationIndex.Value] == PaperRotation.Property.Degree270;

            IsOverlayTopSearch3mm.Value = TopSearchList.Value[SelectedTopSearchIndex.Value] == TopSearch.Property.Mm3;
            IsOverlayTopSearch10mm.Value = TopSearchList.Value[SelectedTopSearchIndex.Value] == TopSearch.Property.Mm10;
            IsOverlayTopSearch11mm.Value = TopSearchList.Value[SelectedTopSearchIndex.Value] == TopSearch.Property.Mm11;

            IsOverlayDocumentFullCut.Value = PaperCutterDocTypeList.Value[SelectedPaperCutterDocTypeIndex.Value] == PaperCutterDocType.Property.FullCut;
            IsOverlayDocumentNoCut.Value = PaperCutterDocTypeList.Value[SelectedPaperCutterDocTypeIndex.Value] == PaperCutterDocType.Property.NoCut;
            IsOverlayDocumentPartialCut.Value = PaperCutterDocTypeList.Value[SelectedPaperCutterDocTypeIndex.Value] == PaperCutterDocType.Property.PartialCut;
            IsOverlayDocumentTearOff.Value = PaperCutterDocTypeList.Value[SelectedPaperCutterDocTypeIndex.Value] == PaperCutterDocType.Property.TearOff;

            IsOverlayPageFullCut.Value = PaperCutterPageTypeList.Value[SelectedPaperCutterPageTypeIndex.Value] == PaperCutterPageType.Property.FullCut;
            IsOverlayPageNoCut.Value = PaperCutterPageTypeList.Value[SelectedPaperCutterPageTypeIndex.Value] == PaperCutterPageType.Property.NoCut;
            IsOverlayPagePartialCut.Value = PaperCutterPageTypeList.Value[SelectedPaperCutterPageTypeIndex.Value] == PaperCutterPageType.Property.PartialCut;
        }

        /// <summary>
        /// Runs the settings Upgrade only while NeedUpgrade is set, then clears and saves the flag
        /// so later starts skip it. The saved unit then sets IsUnitsMm.
        /// </summary>
        private void InitializeProperties()
        {
            if (Properties.Settings.Default.NeedUpgrade)
            {
                Properties.Settings.Default.Upgrade();
                Properties.Settings.Default.NeedUpgrade = false;
                Properties.Settings.Default.Save();
            }
            bool isUnitsMm = Properties.Settings.Default.IsUnitsMm;
            IsUnitsMm.Value = isUnitsMm;
        }

        /// <summary>
        /// With no forms, it zeroes the texts and clears isChangedValue; EnableApplyButtonIfValid
        /// then disables both OK and Apply.
        /// </summary>
        private void SelectPaperSize()
        {
            if (FormInfoList.Value.Count < 1) // ペーパーリストが0個の場合はMmWidth, MmHeight, InchWidth, InchHeightを全て0にして終了
            {
                MmWidth.Value = 0.0.ToString("F" + 1.ToString());
                MmHeight.Value = 0.0.ToString("F" + 1.ToString());
                InchWidth.Value = 0.0.ToString("F" + 2.ToString());
                InchHeight.Value = 0.0.ToString("F" + 2.ToString());
                isChangedValue = false;
                EnableApplyButtonIfValid();
                return;
            }

            // A negative index, such as -1, is replaced by the position of the model's default
            // paper, or by 0 if that name is not in the list.
            if (SelectedPaperSizeIndex.Value < 0)
            {
                int i = 0;
                int defaultIndex = 0;
                foreach (var form in FormInfoList.Value)
                {
                    if (form.pName.Equals(DefaultPaperName))
                    {
                        defaultIndex = i;
                        break;
                    }
                    i++;
                }
                SelectedPaperSizeIndex.Value = defaultIndex;
            }

            // Loading the form size resets both unit texts, so any size typed earlier for the
            // previous form is discarded.
            var paper = FormInfoList.Value[SelectedPaperSizeIndex.Value];
            SetWidthHeight(paper.Size.width, paper.Size.height);
            isChangedValue = true;
            // PrinterManager decides this per form. It controls whether OK and Apply depend on
            // size validation and whether Apply writes a new size.
            IsUserDefinedPaper.Value = PrinterManager.IsUserDefinedPaper(paper);
            EnableApplyButtonIfValid();
        }

        /// <summary>
        /// Form sizes are in thousandths of a millimetre: 72000 becomes 72.0 mm and "2.83" inches.
        /// Setting the texts runs their handlers, so the active unit's text is parsed back into
        /// Width and Height.
        /// </summary>
        private void SetWidthHeight(int width, int height)
        {
            Width = Math.Round(width / 1000.0, 1);
            Height = Math.Round(height / 1000.0, 1);

            MmWidth.Value = Width.ToString("F" + 1.ToString());
            MmHeight.Value = Height.ToString("F" + 1.ToString());

            InchWidth.Value = Math.Round(Width / Inch, 2).ToString("F" + 2.ToString());
            InchHeight.Value = Math.Round(Height / Inch, 2).ToString("F" + 2.ToString());
        }

        /// <summary>
        /// An inconsistent selection disables both buttons. A standard form enables OK and leaves
        /// Apply to isChangedValue. A user-defined form also needs both sizes valid in the active
        /// unit; for example, with a user-defined form in mm mode and the width out of range, both
        /// buttons are disabled.
        /// </summary>
        private void EnableApplyButtonIfValid()
        {
            // ペーパーサイズリストが0個の場合またはペーパーサイズリストの数と選択中のペーパーインデックスに矛盾がある場合は適用や保存の実行を不可とする
            if (FormInfoList.Value.Count < 1
                || SelectedPaperSizeIndex.Value == -1
                || FormInfoList.Value.Count < SelectedPaperSizeIndex.Value + 1)
            {
                IsOkButtonEnabled.Value = false;
                IsApplyButtonEnabled.Value = false;
                return;
            }

            // ユーザーが定義した用紙でなければ保存の実行を可とする
            if (!IsUserDefinedPaper.Value)
            {
                IsOkButtonEnabled.Value = true;
                IsApplyButtonEnabled.Value = isChangedValue;
                return;
            }

            // ユーザーが定義した用紙であれば、単位とmm/inch両方のバリデーションを確認し、保存の実行是非を決める
            if (IsUnitsMm.Value)
            {
                IsOkButtonEnabled.Value = IsMmWidthValid && IsMmHeightValid;
                IsApplyButtonEnabled.Value = IsMmWidthValid && IsMmHeightValid && isChangedValue;
                return;
            }
            else
            {
                IsOkButtonEnabled.Value = IsInchWidthValid && IsInchHeightValid;
                IsApplyButtonEnabled.Value = IsInchWidthValid && IsInchHeightValid && isChangedValue;
                return;
            }
        }

        /// <summary>
        /// Rotation is split into two settings. Orientation 1 (for 0 and 180 degrees) or 2 (for 90
        /// and 270) is written together with the selected form name. VerticalMount 0 (for 0 and 90)
        /// or 1 (for 180 and 270) is written as printer data.
        /// </summary>
        private void Apply()
        {
            var paperRotation = PaperRotationList.Value[SelectedPaperRotationIndex.Value];
            switch (paperRotation)
            {
                case PaperRotation.Property.Degree0:
                case PaperRotation.Property.Degree180:
                    PrinterManager.SetDefaultPaperAndOrientation(FormInfoList.Value[SelectedPaperSizeIndex.Value].pName, 1);
                    break;

                case PaperRotation.Property.Degree90:
                case PaperRotation.Property.Degree270:
                    PrinterManager.SetDefaultPaperAndOrientation(FormInfoList.Value[SelectedPaperSizeIndex.Value].pName, 2);
                    break;
            }

            // Only user-defined forms are resized, using Width and Height in millimetres.
            if (IsUserDefinedPaper.Value)
            {
                PrinterManager.SetUserDefinedPaper(FormInfoList.Value[SelectedPaperSizeIndex.Value], Width, Height);
            }

            PrinterManager.SetPrinterData("PaperCutterPageType", (int)PaperCutterPageTypeList.Value[SelectedPaperCutterPageTypeIndex.Value]);
            PrinterManager.SetPrinterData("PaperCutterDocType", (int)PaperCutterDocTypeList.Value[SelectedPaperCutterDocTypeIndex.Value]);
            PrinterManager.SetPrinterData("TopSearch", TopSearch.GetRegistryValue(TopSearchList.Value[SelectedTopSearchIndex.Value]));
            PrinterManager.SetPrinterData("PrintDensity", (int)PrintDensityList.Value[SelectedPrintDensityIndex.Value]);
            PrinterManager.SetPrinterData("PrintSpeed", (int)PrintSpeedList.Value[SelectedPrintSpeedIndex.Value]);

            // Reads the rotation again and maps it to VerticalMount, independent of the
            // orientation choice made above.
            paperRotation = PaperRotationList.Value[SelectedPaperRotationIndex.Value];
            switch (paperRotation)
            {
                case PaperRotation.Property.Degree0:
                case PaperRotation.Property.Degree90:
                    PrinterManager.SetPrinterData("VerticalMount", 0);
                    break;

                case PaperRotation.Property.Degree180:
                case PaperRotation.Property.Degree270:
                    PrinterManager.SetPrinterData("VerticalMount", 1);
                    break;
            }

            // Re-reading makes the dialog show what the queue now holds. The index changes from
            // these reads fire handlers that set isChangedValue, so it is cleared only afterwards.
            ReadPaperSettings();
            ReadQueueSettings();
            isChangedValue = false;
            EnableApplyButtonIfValid();
        }

        /// <summary>
        /// The dialog receives the same PrinterManager, model and unit. On closing, the paper list
        /// is always reloaded; if the dialog was confirmed with a non-empty NewPaperName, the form
        /// with that exact name is selected.
        /// </summary>
        private void OpenAddDeletePaper()
        {
            var addDeleteWindow = new AddDeletePaperWindow(PrinterManager, PrinterModel, IsUnitsMm.Value);
            addDeleteWindow.Closing += (sender, e) =>
            {
                ReadPaperSettings();
                if (addDeleteWindow.DialogResult == true)
                {
                    var newPaperName = addDeleteWindow.NewPaperName;
                    if (newPaperName != "")
                    {
                        int i = 0;
                        foreach (var form in FormInfoList.Value)
                        {
                            if (form.pName.Equals(newPaperName))
                            {
                                SelectedPaperSizeIndex.Value = i;
                                return;
                            }
                            i++;
                        }
                    }
                }
            };
            // The call is modal and returns only after the window has closed, which is after the
            // Closing handler has run.
            addDeleteWindow.ShowDialog();
        }
    }
}
