namespace TelsaLor.App.TelsaLor_App_XamlTypeInfo
{
    using System;
    using System.Collections.Generic;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2608")]
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal partial class XamlTypeInfoProvider
    {
        private string[] _typeNameTable;
        private global::System.Type[] _typeTable;
        private global::System.Collections.Generic.List<Microsoft.UI.Xaml.Markup.IXamlMetadataProvider> _otherProviders;

        public Microsoft.UI.Xaml.Markup.IXamlType GetXamlTypeByType(global::System.Type type)
        {
            Microsoft.UI.Xaml.Markup.IXamlType xamlType;

            lock (_xamlTypeCacheByType)
            {
                if (_xamlTypeCacheByType.TryGetValue(type, out xamlType))
                {
                    return xamlType;
                }

                int typeIndex = LookupTypeIndexByType(type);
                if (typeIndex != -1)
                {
                    xamlType = CreateXamlType(typeIndex);
                }

                XamlUserType userType = xamlType as XamlUserType;
                if (xamlType == null || (userType != null && userType.IsReturnTypeStub && !userType.IsLocalType))
                {
                    Microsoft.UI.Xaml.Markup.IXamlType breadcrumbXamlType = CheckOtherMetadataProvidersForType(type);
                    if (breadcrumbXamlType != null)
                    {
                        if (breadcrumbXamlType.IsConstructible || xamlType == null)
                        {
                            xamlType = breadcrumbXamlType;
                        }
                    }
                }

                if (xamlType != null)
                {
                    _xamlTypeCacheByName.Add(xamlType.FullName, xamlType);
                    _xamlTypeCacheByType.Add(xamlType.UnderlyingType, xamlType);
                }
            }

            return xamlType;
        }

        public Microsoft.UI.Xaml.Markup.IXamlType GetXamlTypeByName(string typeName)
        {
            if (string.IsNullOrEmpty(typeName))
            {
                return null;
            }

            Microsoft.UI.Xaml.Markup.IXamlType xamlType;

            lock (_xamlTypeCacheByType)
            {
                if (_xamlTypeCacheByName.TryGetValue(typeName, out xamlType))
                {
                    return xamlType;
                }

                int typeIndex = LookupTypeIndexByName(typeName);
                if (typeIndex != -1)
                {
                    xamlType = CreateXamlType(typeIndex);
                }

                XamlUserType userType = xamlType as XamlUserType;
                if (xamlType == null || (userType != null && userType.IsReturnTypeStub && !userType.IsLocalType))
                {
                    Microsoft.UI.Xaml.Markup.IXamlType breadcrumbXamlType = CheckOtherMetadataProvidersForName(typeName);
                    if (breadcrumbXamlType != null)
                    {
                        if (breadcrumbXamlType.IsConstructible || xamlType == null)
                        {
                            xamlType = breadcrumbXamlType;
                        }
                    }
                }

                if (xamlType != null)
                {
                    _xamlTypeCacheByName.Add(xamlType.FullName, xamlType);
                    _xamlTypeCacheByType.Add(xamlType.UnderlyingType, xamlType);
                }
            }

            return xamlType;
        }

        public Microsoft.UI.Xaml.Markup.IXamlMember GetMemberByLongName(string longMemberName)
        {
            if (string.IsNullOrEmpty(longMemberName))
            {
                return null;
            }

            Microsoft.UI.Xaml.Markup.IXamlMember xamlMember;

            lock (_xamlMembers)
            {
                if (_xamlMembers.TryGetValue(longMemberName, out xamlMember))
                {
                    return xamlMember;
                }

                xamlMember = CreateXamlMember(longMemberName);
                if (xamlMember != null)
                {
                    _xamlMembers.Add(longMemberName, xamlMember);
                }
            }

            return xamlMember;
        }

        private void InitTypeTables()
        {
            _typeNameTable = new string[119];
            _typeNameTable[0] = "Microsoft.UI.Xaml.Controls.XamlControlsResources";
            _typeNameTable[1] = "Microsoft.UI.Xaml.ResourceDictionary";
            _typeNameTable[2] = "Object";
            _typeNameTable[3] = "Boolean";
            _typeNameTable[4] = "TelsaLor.App.Resources.RowTemplates";
            _typeNameTable[5] = "Microsoft.UI.Xaml.Controls.ProgressRing";
            _typeNameTable[6] = "Microsoft.UI.Xaml.Controls.Control";
            _typeNameTable[7] = "Double";
            _typeNameTable[8] = "Microsoft.UI.Xaml.Controls.ProgressRingTemplateSettings";
            _typeNameTable[9] = "Microsoft.UI.Xaml.DependencyObject";
            _typeNameTable[10] = "TelsaLor.App.Icons.BrirariaIconExtension";
            _typeNameTable[11] = "Microsoft.UI.Xaml.Markup.MarkupExtension";
            _typeNameTable[12] = "String";
            _typeNameTable[13] = "Microsoft.UI.Xaml.Controls.TeachingTip";
            _typeNameTable[14] = "Microsoft.UI.Xaml.Controls.ContentControl";
            _typeNameTable[15] = "Microsoft.UI.Xaml.FrameworkElement";
            _typeNameTable[16] = "Microsoft.UI.Xaml.Controls.TeachingTipPlacementMode";
            _typeNameTable[17] = "System.Enum";
            _typeNameTable[18] = "System.ValueType";
            _typeNameTable[19] = "System.Windows.Input.ICommand";
            _typeNameTable[20] = "Microsoft.UI.Xaml.Style";
            _typeNameTable[21] = "Microsoft.UI.Xaml.UIElement";
            _typeNameTable[22] = "Microsoft.UI.Xaml.Controls.TeachingTipHeroContentPlacementMode";
            _typeNameTable[23] = "Microsoft.UI.Xaml.Controls.IconSource";
            _typeNameTable[24] = "Microsoft.UI.Xaml.Thickness";
            _typeNameTable[25] = "Microsoft.UI.Xaml.Controls.TeachingTipTailVisibility";
            _typeNameTable[26] = "Microsoft.UI.Xaml.Controls.TeachingTipTemplateSettings";
            _typeNameTable[27] = "TelsaLor.App.Controls.AttachmentRow";
            _typeNameTable[28] = "Microsoft.UI.Xaml.Controls.UserControl";
            _typeNameTable[29] = "Microsoft.UI.Xaml.Media.ImageSource";
            _typeNameTable[30] = "TelsaLor.App.Controls.AvatarPickerSection";
            _typeNameTable[31] = "TelsaLor.App.Controls.ChannelDashboardView";
            _typeNameTable[32] = "TelsaLor.App.Controls.ChannelHistoryView";
            _typeNameTable[33] = "Microsoft.UI.Xaml.Controls.DropDownButton";
            _typeNameTable[34] = "Microsoft.UI.Xaml.Controls.Button";
            _typeNameTable[35] = "TelsaLor.App.Controls.ChannelMembersView";
            _typeNameTable[36] = "TelsaLor.App.Controls.FitPanel";
            _typeNameTable[37] = "Microsoft.UI.Xaml.Controls.Panel";
            _typeNameTable[38] = "TelsaLor.App.Controls.WrapPanel";
            _typeNameTable[39] = "TelsaLor.App.Controls.ChannelResponseView";
            _typeNameTable[40] = "TelsaLor.App.Controls.ChannelSettingsView";
            _typeNameTable[41] = "TelsaLor.App.Controls.EmojiPickerButton";
            _typeNameTable[42] = "TelsaLor.App.Controls.ChannelThreadView";
            _typeNameTable[43] = "TelsaLor.App.Controls.InvitationCard";
            _typeNameTable[44] = "Microsoft.UI.Xaml.Controls.InfoBadge";
            _typeNameTable[45] = "Int32";
            _typeNameTable[46] = "Microsoft.UI.Xaml.Controls.InfoBadgeTemplateSettings";
            _typeNameTable[47] = "TelsaLor.App.Controls.NavPane";
            _typeNameTable[48] = "TelsaLor.App.ViewModels.ShellViewModel";
            _typeNameTable[49] = "CommunityToolkit.Mvvm.ComponentModel.ObservableObject";
            _typeNameTable[50] = "TelsaLor.App.Controls.RecipientPreview";
            _typeNameTable[51] = "Microsoft.UI.Xaml.Controls.InfoBar";
            _typeNameTable[52] = "Microsoft.UI.Xaml.Controls.InfoBarSeverity";
            _typeNameTable[53] = "Microsoft.UI.Xaml.Controls.Primitives.ButtonBase";
            _typeNameTable[54] = "Microsoft.UI.Xaml.DataTemplate";
            _typeNameTable[55] = "Microsoft.UI.Xaml.Controls.InfoBarTemplateSettings";
            _typeNameTable[56] = "Microsoft.UI.Xaml.Controls.ProgressBar";
            _typeNameTable[57] = "Microsoft.UI.Xaml.Controls.Primitives.RangeBase";
            _typeNameTable[58] = "Microsoft.UI.Xaml.Controls.ProgressBarTemplateSettings";
            _typeNameTable[59] = "TelsaLor.App.Dialogs.AddCodeDialog";
            _typeNameTable[60] = "Microsoft.UI.Xaml.Controls.ContentDialog";
            _typeNameTable[61] = "TelsaLor.App.Dialogs.BackupExportDialog";
            _typeNameTable[62] = "TelsaLor.App.Dialogs.BackupImportDialog";
            _typeNameTable[63] = "TelsaLor.App.Dialogs.ChannelCreateDialog";
            _typeNameTable[64] = "TelsaLor.App.Dialogs.ComposerDialog";
            _typeNameTable[65] = "TelsaLor.App.Dialogs.ContactDialog";
            _typeNameTable[66] = "Microsoft.UI.Xaml.Controls.NumberBox";
            _typeNameTable[67] = "Microsoft.UI.Xaml.Controls.NumberBoxSpinButtonPlacementMode";
            _typeNameTable[68] = "Windows.Globalization.NumberFormatting.INumberFormatter2";
            _typeNameTable[69] = "Microsoft.UI.Xaml.Controls.Primitives.FlyoutBase";
            _typeNameTable[70] = "Microsoft.UI.Xaml.Media.SolidColorBrush";
            _typeNameTable[71] = "Microsoft.UI.Xaml.TextReadingOrder";
            _typeNameTable[72] = "Microsoft.UI.Xaml.Controls.NumberBoxValidationMode";
            _typeNameTable[73] = "TelsaLor.App.Dialogs.DDayEditDialog";
            _typeNameTable[74] = "TelsaLor.App.Dialogs.InvitationDialog";
            _typeNameTable[75] = "TelsaLor.App.Dialogs.LoginDialog";
            _typeNameTable[76] = "TelsaLor.App.Dialogs.AccountDialogOutcome";
            _typeNameTable[77] = "TelsaLor.App.Dialogs.RemindDialog";
            _typeNameTable[78] = "TelsaLor.App.Dialogs.SignupDialog";
            _typeNameTable[79] = "TelsaLor.App.Dialogs.TodoEditDialog";
            _typeNameTable[80] = "Microsoft.UI.Xaml.Media.MicaBackdrop";
            _typeNameTable[81] = "Microsoft.UI.Xaml.Media.SystemBackdrop";
            _typeNameTable[82] = "Microsoft.UI.Composition.SystemBackdrops.MicaKind";
            _typeNameTable[83] = "TelsaLor.App.MainWindow";
            _typeNameTable[84] = "Microsoft.UI.Xaml.Window";
            _typeNameTable[85] = "TelsaLor.Core.Update.AppRelease";
            _typeNameTable[86] = "TelsaLor.App.Pages.CalendarPage";
            _typeNameTable[87] = "Microsoft.UI.Xaml.Controls.Page";
            _typeNameTable[88] = "TelsaLor.App.Pages.DDayPage";
            _typeNameTable[89] = "Microsoft.UI.Xaml.Controls.WebView2";
            _typeNameTable[90] = "Microsoft.Web.WebView2.Core.CoreWebView2";
            _typeNameTable[91] = "Windows.UI.Color";
            _typeNameTable[92] = "System.Uri";
            _typeNameTable[93] = "TelsaLor.App.Pages.DeveloperPage";
            _typeNameTable[94] = "TelsaLor.App.Pages.InboxPage";
            _typeNameTable[95] = "Microsoft.UI.Xaml.Media.Brush";
            _typeNameTable[96] = "System.Collections.Generic.IReadOnlyList`1<TelsaLor.App.ViewModels.FeedSection>";
            _typeNameTable[97] = "TelsaLor.App.Pages.MyChannelPage";
            _typeNameTable[98] = "TelsaLor.App.Pages.PlaceholderPage";
            _typeNameTable[99] = "Microsoft.UI.Xaml.Controls.Expander";
            _typeNameTable[100] = "Microsoft.UI.Xaml.Controls.ExpandDirection";
            _typeNameTable[101] = "Microsoft.UI.Xaml.Controls.DataTemplateSelector";
            _typeNameTable[102] = "Microsoft.UI.Xaml.Controls.ExpanderTemplateSettings";
            _typeNameTable[103] = "TelsaLor.App.Pages.SettingsPage";
            _typeNameTable[104] = "TelsaLor.App.Pages.TodoPage";
            _typeNameTable[105] = "TelsaLor.App.Services.BoolToVisibilityConverter";
            _typeNameTable[106] = "TelsaLor.App.Services.GoodBadBackgroundConverter";
            _typeNameTable[107] = "TelsaLor.App.Services.GoodBadForegroundConverter";
            _typeNameTable[108] = "TelsaLor.App.TodayStickyWindow";
            _typeNameTable[109] = "System.Action";
            _typeNameTable[110] = "System.MulticastDelegate";
            _typeNameTable[111] = "System.Delegate";
            _typeNameTable[112] = "Microsoft.UI.Xaml.Media.DesktopAcrylicBackdrop";
            _typeNameTable[113] = "TelsaLor.App.TrayFlyoutWindow";
            _typeNameTable[114] = "System.Action`1<String>";
            _typeNameTable[115] = "System.Action`2<String, String>";
            _typeNameTable[116] = "System.Func`1<TelsaLor.Core.Update.AppRelease>";
            _typeNameTable[117] = "Microsoft.UI.Xaml.Controls.TreeViewNode";
            _typeNameTable[118] = "System.Collections.Generic.IList`1<Microsoft.UI.Xaml.Controls.TreeViewNode>";

            _typeTable = new Type[119];
            _typeTable[0] = typeof(global::Microsoft.UI.Xaml.Controls.XamlControlsResources);
            _typeTable[1] = typeof(global::Microsoft.UI.Xaml.ResourceDictionary);
            _typeTable[2] = typeof(global::System.Object);
            _typeTable[3] = typeof(global::System.Boolean);
            _typeTable[4] = typeof(global::TelsaLor.App.Resources.RowTemplates);
            _typeTable[5] = typeof(global::Microsoft.UI.Xaml.Controls.ProgressRing);
            _typeTable[6] = typeof(global::Microsoft.UI.Xaml.Controls.Control);
            _typeTable[7] = typeof(global::System.Double);
            _typeTable[8] = typeof(global::Microsoft.UI.Xaml.Controls.ProgressRingTemplateSettings);
            _typeTable[9] = typeof(global::Microsoft.UI.Xaml.DependencyObject);
            _typeTable[10] = typeof(global::TelsaLor.App.Icons.BrirariaIconExtension);
            _typeTable[11] = typeof(global::Microsoft.UI.Xaml.Markup.MarkupExtension);
            _typeTable[12] = typeof(global::System.String);
            _typeTable[13] = typeof(global::Microsoft.UI.Xaml.Controls.TeachingTip);
            _typeTable[14] = typeof(global::Microsoft.UI.Xaml.Controls.ContentControl);
            _typeTable[15] = typeof(global::Microsoft.UI.Xaml.FrameworkElement);
            _typeTable[16] = typeof(global::Microsoft.UI.Xaml.Controls.TeachingTipPlacementMode);
            _typeTable[17] = typeof(global::System.Enum);
            _typeTable[18] = typeof(global::System.ValueType);
            _typeTable[19] = typeof(global::System.Windows.Input.ICommand);
            _typeTable[20] = typeof(global::Microsoft.UI.Xaml.Style);
            _typeTable[21] = typeof(global::Microsoft.UI.Xaml.UIElement);
            _typeTable[22] = typeof(global::Microsoft.UI.Xaml.Controls.TeachingTipHeroContentPlacementMode);
            _typeTable[23] = typeof(global::Microsoft.UI.Xaml.Controls.IconSource);
            _typeTable[24] = typeof(global::Microsoft.UI.Xaml.Thickness);
            _typeTable[25] = typeof(global::Microsoft.UI.Xaml.Controls.TeachingTipTailVisibility);
            _typeTable[26] = typeof(global::Microsoft.UI.Xaml.Controls.TeachingTipTemplateSettings);
            _typeTable[27] = typeof(global::TelsaLor.App.Controls.AttachmentRow);
            _typeTable[28] = typeof(global::Microsoft.UI.Xaml.Controls.UserControl);
            _typeTable[29] = typeof(global::Microsoft.UI.Xaml.Media.ImageSource);
            _typeTable[30] = typeof(global::TelsaLor.App.Controls.AvatarPickerSection);
            _typeTable[31] = typeof(global::TelsaLor.App.Controls.ChannelDashboardView);
            _typeTable[32] = typeof(global::TelsaLor.App.Controls.ChannelHistoryView);
            _typeTable[33] = typeof(global::Microsoft.UI.Xaml.Controls.DropDownButton);
            _typeTable[34] = typeof(global::Microsoft.UI.Xaml.Controls.Button);
            _typeTable[35] = typeof(global::TelsaLor.App.Controls.ChannelMembersView);
            _typeTable[36] = typeof(global::TelsaLor.App.Controls.FitPanel);
            _typeTable[37] = typeof(global::Microsoft.UI.Xaml.Controls.Panel);
            _typeTable[38] = typeof(global::TelsaLor.App.Controls.WrapPanel);
            _typeTable[39] = typeof(global::TelsaLor.App.Controls.ChannelResponseView);
            _typeTable[40] = typeof(global::TelsaLor.App.Controls.ChannelSettingsView);
            _typeTable[41] = typeof(global::TelsaLor.App.Controls.EmojiPickerButton);
            _typeTable[42] = typeof(global::TelsaLor.App.Controls.ChannelThreadView);
            _typeTable[43] = typeof(global::TelsaLor.App.Controls.InvitationCard);
            _typeTable[44] = typeof(global::Microsoft.UI.Xaml.Controls.InfoBadge);
            _typeTable[45] = typeof(global::System.Int32);
            _typeTable[46] = typeof(global::Microsoft.UI.Xaml.Controls.InfoBadgeTemplateSettings);
            _typeTable[47] = typeof(global::TelsaLor.App.Controls.NavPane);
            _typeTable[48] = typeof(global::TelsaLor.App.ViewModels.ShellViewModel);
            _typeTable[49] = typeof(global::CommunityToolkit.Mvvm.ComponentModel.ObservableObject);
            _typeTable[50] = typeof(global::TelsaLor.App.Controls.RecipientPreview);
            _typeTable[51] = typeof(global::Microsoft.UI.Xaml.Controls.InfoBar);
            _typeTable[52] = typeof(global::Microsoft.UI.Xaml.Controls.InfoBarSeverity);
            _typeTable[53] = typeof(global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase);
            _typeTable[54] = typeof(global::Microsoft.UI.Xaml.DataTemplate);
            _typeTable[55] = typeof(global::Microsoft.UI.Xaml.Controls.InfoBarTemplateSettings);
            _typeTable[56] = typeof(global::Microsoft.UI.Xaml.Controls.ProgressBar);
            _typeTable[57] = typeof(global::Microsoft.UI.Xaml.Controls.Primitives.RangeBase);
            _typeTable[58] = typeof(global::Microsoft.UI.Xaml.Controls.ProgressBarTemplateSettings);
            _typeTable[59] = typeof(global::TelsaLor.App.Dialogs.AddCodeDialog);
            _typeTable[60] = typeof(global::Microsoft.UI.Xaml.Controls.ContentDialog);
            _typeTable[61] = typeof(global::TelsaLor.App.Dialogs.BackupExportDialog);
            _typeTable[62] = typeof(global::TelsaLor.App.Dialogs.BackupImportDialog);
            _typeTable[63] = typeof(global::TelsaLor.App.Dialogs.ChannelCreateDialog);
            _typeTable[64] = typeof(global::TelsaLor.App.Dialogs.ComposerDialog);
            _typeTable[65] = typeof(global::TelsaLor.App.Dialogs.ContactDialog);
            _typeTable[66] = typeof(global::Microsoft.UI.Xaml.Controls.NumberBox);
            _typeTable[67] = typeof(global::Microsoft.UI.Xaml.Controls.NumberBoxSpinButtonPlacementMode);
            _typeTable[68] = typeof(global::Windows.Globalization.NumberFormatting.INumberFormatter2);
            _typeTable[69] = typeof(global::Microsoft.UI.Xaml.Controls.Primitives.FlyoutBase);
            _typeTable[70] = typeof(global::Microsoft.UI.Xaml.Media.SolidColorBrush);
            _typeTable[71] = typeof(global::Microsoft.UI.Xaml.TextReadingOrder);
            _typeTable[72] = typeof(global::Microsoft.UI.Xaml.Controls.NumberBoxValidationMode);
            _typeTable[73] = typeof(global::TelsaLor.App.Dialogs.DDayEditDialog);
            _typeTable[74] = typeof(global::TelsaLor.App.Dialogs.InvitationDialog);
            _typeTable[75] = typeof(global::TelsaLor.App.Dialogs.LoginDialog);
            _typeTable[76] = typeof(global::TelsaLor.App.Dialogs.AccountDialogOutcome);
            _typeTable[77] = typeof(global::TelsaLor.App.Dialogs.RemindDialog);
            _typeTable[78] = typeof(global::TelsaLor.App.Dialogs.SignupDialog);
            _typeTable[79] = typeof(global::TelsaLor.App.Dialogs.TodoEditDialog);
            _typeTable[80] = typeof(global::Microsoft.UI.Xaml.Media.MicaBackdrop);
            _typeTable[81] = typeof(global::Microsoft.UI.Xaml.Media.SystemBackdrop);
            _typeTable[82] = typeof(global::Microsoft.UI.Composition.SystemBackdrops.MicaKind);
            _typeTable[83] = typeof(global::TelsaLor.App.MainWindow);
            _typeTable[84] = typeof(global::Microsoft.UI.Xaml.Window);
            _typeTable[85] = typeof(global::TelsaLor.Core.Update.AppRelease);
            _typeTable[86] = typeof(global::TelsaLor.App.Pages.CalendarPage);
            _typeTable[87] = typeof(global::Microsoft.UI.Xaml.Controls.Page);
            _typeTable[88] = typeof(global::TelsaLor.App.Pages.DDayPage);
            _typeTable[89] = typeof(global::Microsoft.UI.Xaml.Controls.WebView2);
            _typeTable[90] = typeof(global::Microsoft.Web.WebView2.Core.CoreWebView2);
            _typeTable[91] = typeof(global::Windows.UI.Color);
            _typeTable[92] = typeof(global::System.Uri);
            _typeTable[93] = typeof(global::TelsaLor.App.Pages.DeveloperPage);
            _typeTable[94] = typeof(global::TelsaLor.App.Pages.InboxPage);
            _typeTable[95] = typeof(global::Microsoft.UI.Xaml.Media.Brush);
            _typeTable[96] = typeof(global::System.Collections.Generic.IReadOnlyList<global::TelsaLor.App.ViewModels.FeedSection>);
            _typeTable[97] = typeof(global::TelsaLor.App.Pages.MyChannelPage);
            _typeTable[98] = typeof(global::TelsaLor.App.Pages.PlaceholderPage);
            _typeTable[99] = typeof(global::Microsoft.UI.Xaml.Controls.Expander);
            _typeTable[100] = typeof(global::Microsoft.UI.Xaml.Controls.ExpandDirection);
            _typeTable[101] = typeof(global::Microsoft.UI.Xaml.Controls.DataTemplateSelector);
            _typeTable[102] = typeof(global::Microsoft.UI.Xaml.Controls.ExpanderTemplateSettings);
            _typeTable[103] = typeof(global::TelsaLor.App.Pages.SettingsPage);
            _typeTable[104] = typeof(global::TelsaLor.App.Pages.TodoPage);
            _typeTable[105] = typeof(global::TelsaLor.App.Services.BoolToVisibilityConverter);
            _typeTable[106] = typeof(global::TelsaLor.App.Services.GoodBadBackgroundConverter);
            _typeTable[107] = typeof(global::TelsaLor.App.Services.GoodBadForegroundConverter);
            _typeTable[108] = typeof(global::TelsaLor.App.TodayStickyWindow);
            _typeTable[109] = typeof(global::System.Action);
            _typeTable[110] = typeof(global::System.MulticastDelegate);
            _typeTable[111] = typeof(global::System.Delegate);
            _typeTable[112] = typeof(global::Microsoft.UI.Xaml.Media.DesktopAcrylicBackdrop);
            _typeTable[113] = typeof(global::TelsaLor.App.TrayFlyoutWindow);
            _typeTable[114] = typeof(global::System.Action<System.String>);
            _typeTable[115] = typeof(global::System.Action<System.String, System.String>);
            _typeTable[116] = typeof(global::System.Func<global::TelsaLor.Core.Update.AppRelease>);
            _typeTable[117] = typeof(global::Microsoft.UI.Xaml.Controls.TreeViewNode);
            _typeTable[118] = typeof(global::System.Collections.Generic.IList<global::Microsoft.UI.Xaml.Controls.TreeViewNode>);
        }

        private int LookupTypeIndexByName(string typeName)
        {
            if (_typeNameTable == null)
            {
                InitTypeTables();
            }

            for (int i=0; i<_typeNameTable.Length; i++)
            {
                if (string.CompareOrdinal(_typeNameTable[i], typeName) == 0)
                {
                    return i;
                }
            }
            return -1;
        }

        private int LookupTypeIndexByType(global::System.Type type)
        {
            if (_typeTable == null)
            {
                InitTypeTables();
            }

            for (int i=0; i<_typeTable.Length; i++)
            {
                if (type == _typeTable[i])
                {
                    return i;
                }
            }
            return -1;
        }

        // Object activation Methods
        // 0
        private object Activate_0_XamlControlsResources() => new global::Microsoft.UI.Xaml.Controls.XamlControlsResources();
        // 4
        private object Activate_4_RowTemplates() => new global::TelsaLor.App.Resources.RowTemplates();
        // 5
        private object Activate_5_ProgressRing() => new global::Microsoft.UI.Xaml.Controls.ProgressRing();
        // 10
        private object Activate_10_BrirariaIconExtension() => new global::TelsaLor.App.Icons.BrirariaIconExtension();
        // 13
        private object Activate_13_TeachingTip() => new global::Microsoft.UI.Xaml.Controls.TeachingTip();
        // 26
        private object Activate_26_TeachingTipTemplateSettings() => new global::Microsoft.UI.Xaml.Controls.TeachingTipTemplateSettings();
        // 27
        private object Activate_27_AttachmentRow() => new global::TelsaLor.App.Controls.AttachmentRow();
        // 30
        private object Activate_30_AvatarPickerSection() => new global::TelsaLor.App.Controls.AvatarPickerSection();
        // 31
        private object Activate_31_ChannelDashboardView() => new global::TelsaLor.App.Controls.ChannelDashboardView();
        // 32
        private object Activate_32_ChannelHistoryView() => new global::TelsaLor.App.Controls.ChannelHistoryView();
        // 33
        private object Activate_33_DropDownButton() => new global::Microsoft.UI.Xaml.Controls.DropDownButton();
        // 35
        private object Activate_35_ChannelMembersView() => new global::TelsaLor.App.Controls.ChannelMembersView();
        // 36
        private object Activate_36_FitPanel() => new global::TelsaLor.App.Controls.FitPanel();
        // 38
        private object Activate_38_WrapPanel() => new global::TelsaLor.App.Controls.WrapPanel();
        // 39
        private object Activate_39_ChannelResponseView() => new global::TelsaLor.App.Controls.ChannelResponseView();
        // 40
        private object Activate_40_ChannelSettingsView() => new global::TelsaLor.App.Controls.ChannelSettingsView();
        // 41
        private object Activate_41_EmojiPickerButton() => new global::TelsaLor.App.Controls.EmojiPickerButton();
        // 42
        private object Activate_42_ChannelThreadView() => new global::TelsaLor.App.Controls.ChannelThreadView();
        // 43
        private object Activate_43_InvitationCard() => new global::TelsaLor.App.Controls.InvitationCard();
        // 44
        private object Activate_44_InfoBadge() => new global::Microsoft.UI.Xaml.Controls.InfoBadge();
        // 46
        private object Activate_46_InfoBadgeTemplateSettings() => new global::Microsoft.UI.Xaml.Controls.InfoBadgeTemplateSettings();
        // 47
        private object Activate_47_NavPane() => new global::TelsaLor.App.Controls.NavPane();
        // 48
        private object Activate_48_ShellViewModel() => new global::TelsaLor.App.ViewModels.ShellViewModel();
        // 50
        private object Activate_50_RecipientPreview() => new global::TelsaLor.App.Controls.RecipientPreview();
        // 51
        private object Activate_51_InfoBar() => new global::Microsoft.UI.Xaml.Controls.InfoBar();
        // 55
        private object Activate_55_InfoBarTemplateSettings() => new global::Microsoft.UI.Xaml.Controls.InfoBarTemplateSettings();
        // 56
        private object Activate_56_ProgressBar() => new global::Microsoft.UI.Xaml.Controls.ProgressBar();
        // 59
        private object Activate_59_AddCodeDialog() => new global::TelsaLor.App.Dialogs.AddCodeDialog();
        // 61
        private object Activate_61_BackupExportDialog() => new global::TelsaLor.App.Dialogs.BackupExportDialog();
        // 62
        private object Activate_62_BackupImportDialog() => new global::TelsaLor.App.Dialogs.BackupImportDialog();
        // 63
        private object Activate_63_ChannelCreateDialog() => new global::TelsaLor.App.Dialogs.ChannelCreateDialog();
        // 65
        private object Activate_65_ContactDialog() => new global::TelsaLor.App.Dialogs.ContactDialog();
        // 66
        private object Activate_66_NumberBox() => new global::Microsoft.UI.Xaml.Controls.NumberBox();
        // 73
        private object Activate_73_DDayEditDialog() => new global::TelsaLor.App.Dialogs.DDayEditDialog();
        // 75
        private object Activate_75_LoginDialog() => new global::TelsaLor.App.Dialogs.LoginDialog();
        // 78
        private object Activate_78_SignupDialog() => new global::TelsaLor.App.Dialogs.SignupDialog();
        // 79
        private object Activate_79_TodoEditDialog() => new global::TelsaLor.App.Dialogs.TodoEditDialog();
        // 80
        private object Activate_80_MicaBackdrop() => new global::Microsoft.UI.Xaml.Media.MicaBackdrop();
        // 83
        private object Activate_83_MainWindow() => new global::TelsaLor.App.MainWindow();
        // 86
        private object Activate_86_CalendarPage() => new global::TelsaLor.App.Pages.CalendarPage();
        // 88
        private object Activate_88_DDayPage() => new global::TelsaLor.App.Pages.DDayPage();
        // 89
        private object Activate_89_WebView2() => new global::Microsoft.UI.Xaml.Controls.WebView2();
        // 93
        private object Activate_93_DeveloperPage() => new global::TelsaLor.App.Pages.DeveloperPage();
        // 94
        private object Activate_94_InboxPage() => new global::TelsaLor.App.Pages.InboxPage();
        // 97
        private object Activate_97_MyChannelPage() => new global::TelsaLor.App.Pages.MyChannelPage();
        // 98
        private object Activate_98_PlaceholderPage() => new global::TelsaLor.App.Pages.PlaceholderPage();
        // 99
        private object Activate_99_Expander() => new global::Microsoft.UI.Xaml.Controls.Expander();
        // 103
        private object Activate_103_SettingsPage() => new global::TelsaLor.App.Pages.SettingsPage();
        // 104
        private object Activate_104_TodoPage() => new global::TelsaLor.App.Pages.TodoPage();
        // 105
        private object Activate_105_BoolToVisibilityConverter() => new global::TelsaLor.App.Services.BoolToVisibilityConverter();
        // 106
        private object Activate_106_GoodBadBackgroundConverter() => new global::TelsaLor.App.Services.GoodBadBackgroundConverter();
        // 107
        private object Activate_107_GoodBadForegroundConverter() => new global::TelsaLor.App.Services.GoodBadForegroundConverter();
        // 108
        private object Activate_108_TodayStickyWindow() => new global::TelsaLor.App.TodayStickyWindow();
        // 112
        private object Activate_112_DesktopAcrylicBackdrop() => new global::Microsoft.UI.Xaml.Media.DesktopAcrylicBackdrop();
        // 113
        private object Activate_113_TrayFlyoutWindow() => new global::TelsaLor.App.TrayFlyoutWindow();
        // 117
        private object Activate_117_TreeViewNode() => new global::Microsoft.UI.Xaml.Controls.TreeViewNode();


        // Static Initializer Methods
        // 0
        private void StaticInitializer_0_XamlControlsResources() => global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.XamlControlsResources).TypeHandle);
        // 4
        private void StaticInitializer_4_RowTemplates() => global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::TelsaLor.App.Resources.RowTemplates).TypeHandle);
        // 5
        private void StaticInitializer_5_ProgressRing() => global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.ProgressRing).TypeHandle);

    }
}
