#pragma warning disable 108 // new keyword hiding
#pragma warning disable 114 // new keyword hiding
namespace TelsaLor.App.TelsaLor_App_XamlTypeInfo
{
    internal partial class XamlTypeInfoProvider
    {
        private global::Microsoft.UI.Xaml.Markup.IXamlType CreateXamlType(int typeIndex)
        {
            global::Microsoft.UI.Xaml.Markup.IXamlType xamlType = null;
            global::System.String typeName = _typeNameTable[typeIndex];
            global::System.Type userType = _typeTable[typeIndex];

            switch(typeIndex)
            {
                case 0:// Microsoft.UI.Xaml.Controls.XamlControlsResources
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.ResourceDictionary"));
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).Activator = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.Activator(Activate_0_XamlControlsResources);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).StaticInitializer = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.StaticInitializer(StaticInitializer_0_XamlControlsResources);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).DictionaryAdd = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.AddToDictionary(MapAdd_0_XamlControlsResources);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("UseCompactResources");
                break;

                case 1:
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlSystemBaseType(typeName, userType);
                break;

                case 2:
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlSystemBaseType(typeName, userType);
                break;

                case 3:
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlSystemBaseType(typeName, userType);
                break;

                case 4:// TelsaLor.App.RowTemplates
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.ResourceDictionary"));
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).Activator = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.Activator(Activate_4_RowTemplates);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).StaticInitializer = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.StaticInitializer(StaticInitializer_4_RowTemplates);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).DictionaryAdd = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.AddToDictionary(MapAdd_4_RowTemplates);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).SetIsLocalType();
                break;

                case 5:// Microsoft.UI.Xaml.Controls.ProgressRing
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Control"));
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).Activator = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.Activator(Activate_5_ProgressRing);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).StaticInitializer = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.StaticInitializer(StaticInitializer_5_ProgressRing);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("IsActive");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("IsIndeterminate");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("Maximum");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("Minimum");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("TemplateSettings");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("Value");
                break;

                case 6:
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlSystemBaseType(typeName, userType);
                break;

                case 7:
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlSystemBaseType(typeName, userType);
                break;

                case 8:// Microsoft.UI.Xaml.Controls.ProgressRingTemplateSettings
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.DependencyObject"));
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).StaticInitializer = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.StaticInitializer(StaticInitializer_8_ProgressRingTemplateSettings);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).SetIsReturnTypeStub();
                break;

                case 9:
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlSystemBaseType(typeName, userType);
                break;

                case 10:// TelsaLor.App.BrirariaIconExtension
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Markup.MarkupExtension"));
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).Activator = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.Activator(Activate_10_BrirariaIconExtension);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).StaticInitializer = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.StaticInitializer(StaticInitializer_10_BrirariaIconExtension);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("Name");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).SetIsMarkupExtension();
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).SetIsLocalType();
                break;

                case 11:
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlSystemBaseType(typeName, userType);
                break;

                case 12:
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlSystemBaseType(typeName, userType);
                break;

                case 13:// Microsoft.UI.Xaml.Controls.TeachingTip
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ContentControl"));
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).Activator = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.Activator(Activate_13_TeachingTip);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).StaticInitializer = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.StaticInitializer(StaticInitializer_13_TeachingTip);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("Target");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("Title");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("Subtitle");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("ActionButtonContent");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("CloseButtonContent");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("PreferredPlacement");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("ActionButtonCommand");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("ActionButtonCommandParameter");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("ActionButtonStyle");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("CloseButtonCommand");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("CloseButtonCommandParameter");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("CloseButtonStyle");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("HeroContent");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("HeroContentPlacement");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("IconSource");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("IsLightDismissEnabled");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("IsOpen");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("PlacementMargin");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("ShouldConstrainToRootBounds");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("TailVisibility");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("TemplateSettings");
                break;

                case 14:
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlSystemBaseType(typeName, userType);
                break;

                case 15:
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlSystemBaseType(typeName, userType);
                break;

                case 16:// Microsoft.UI.Xaml.Controls.TeachingTipPlacementMode
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType(this, typeName, userType, GetXamlTypeByName("System.Enum"));
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).StaticInitializer = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.StaticInitializer(StaticInitializer_16_TeachingTipPlacementMode);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddEnumValue("Auto", global::Microsoft.UI.Xaml.Controls.TeachingTipPlacementMode.Auto);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddEnumValue("Top", global::Microsoft.UI.Xaml.Controls.TeachingTipPlacementMode.Top);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddEnumValue("Bottom", global::Microsoft.UI.Xaml.Controls.TeachingTipPlacementMode.Bottom);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddEnumValue("Left", global::Microsoft.UI.Xaml.Controls.TeachingTipPlacementMode.Left);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddEnumValue("Right", global::Microsoft.UI.Xaml.Controls.TeachingTipPlacementMode.Right);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddEnumValue("TopRight", global::Microsoft.UI.Xaml.Controls.TeachingTipPlacementMode.TopRight);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddEnumValue("TopLeft", global::Microsoft.UI.Xaml.Controls.TeachingTipPlacementMode.TopLeft);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddEnumValue("BottomRight", global::Microsoft.UI.Xaml.Controls.TeachingTipPlacementMode.BottomRight);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddEnumValue("BottomLeft", global::Microsoft.UI.Xaml.Controls.TeachingTipPlacementMode.BottomLeft);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddEnumValue("LeftTop", global::Microsoft.UI.Xaml.Controls.TeachingTipPlacementMode.LeftTop);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddEnumValue("LeftBottom", global::Microsoft.UI.Xaml.Controls.TeachingTipPlacementMode.LeftBottom);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddEnumValue("RightTop", global::Microsoft.UI.Xaml.Controls.TeachingTipPlacementMode.RightTop);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddEnumValue("RightBottom", global::Microsoft.UI.Xaml.Controls.TeachingTipPlacementMode.RightBottom);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddEnumValue("Center", global::Microsoft.UI.Xaml.Controls.TeachingTipPlacementMode.Center);
                break;

                case 17:// System.Enum
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType(this, typeName, userType, GetXamlTypeByName("System.ValueType"));
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).StaticInitializer = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.StaticInitializer(StaticInitializer_17_Enum);
                break;

                case 18:// System.ValueType
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).StaticInitializer = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.StaticInitializer(StaticInitializer_18_ValueType);
                break;

                case 19:// System.Windows.Input.ICommand
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType(this, typeName, userType, null);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).StaticInitializer = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.StaticInitializer(StaticInitializer_19_ICommand);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).SetIsReturnTypeStub();
                break;

                case 20:
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlSystemBaseType(typeName, userType);
                break;

                case 21:
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlSystemBaseType(typeName, userType);
                break;

                case 22:// Microsoft.UI.Xaml.Controls.TeachingTipHeroContentPlacementMode
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType(this, typeName, userType, GetXamlTypeByName("System.Enum"));
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).StaticInitializer = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.StaticInitializer(StaticInitializer_22_TeachingTipHeroContentPlacementMode);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddEnumValue("Auto", global::Microsoft.UI.Xaml.Controls.TeachingTipHeroContentPlacementMode.Auto);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddEnumValue("Top", global::Microsoft.UI.Xaml.Controls.TeachingTipHeroContentPlacementMode.Top);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddEnumValue("Bottom", global::Microsoft.UI.Xaml.Controls.TeachingTipHeroContentPlacementMode.Bottom);
                break;

                case 23:
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlSystemBaseType(typeName, userType);
                break;

                case 24:// Microsoft.UI.Xaml.Thickness
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType(this, typeName, userType, GetXamlTypeByName("System.ValueType"));
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).StaticInitializer = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.StaticInitializer(StaticInitializer_24_Thickness);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).SetIsReturnTypeStub();
                break;

                case 25:// Microsoft.UI.Xaml.Controls.TeachingTipTailVisibility
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType(this, typeName, userType, GetXamlTypeByName("System.Enum"));
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).StaticInitializer = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.StaticInitializer(StaticInitializer_25_TeachingTipTailVisibility);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddEnumValue("Auto", global::Microsoft.UI.Xaml.Controls.TeachingTipTailVisibility.Auto);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddEnumValue("Visible", global::Microsoft.UI.Xaml.Controls.TeachingTipTailVisibility.Visible);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddEnumValue("Collapsed", global::Microsoft.UI.Xaml.Controls.TeachingTipTailVisibility.Collapsed);
                break;

                case 26:// Microsoft.UI.Xaml.Controls.TeachingTipTemplateSettings
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.DependencyObject"));
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).StaticInitializer = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.StaticInitializer(StaticInitializer_26_TeachingTipTemplateSettings);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).SetIsReturnTypeStub();
                break;

                case 27:// TelsaLor.App.AttachmentRow
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl"));
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).Activator = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.Activator(Activate_27_AttachmentRow);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).StaticInitializer = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.StaticInitializer(StaticInitializer_27_AttachmentRow);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("LinkText");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("ThumbImage");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).SetIsLocalType();
                break;

                case 28:
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlSystemBaseType(typeName, userType);
                break;

                case 29:
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlSystemBaseType(typeName, userType);
                break;

                case 30:// TelsaLor.App.AvatarPickerSection
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl"));
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).Activator = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.Activator(Activate_30_AvatarPickerSection);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).StaticInitializer = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.StaticInitializer(StaticInitializer_30_AvatarPickerSection);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("Icon");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).SetIsLocalType();
                break;

                case 31:// TelsaLor.App.ChannelDashboardView
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl"));
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).Activator = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.Activator(Activate_31_ChannelDashboardView);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).StaticInitializer = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.StaticInitializer(StaticInitializer_31_ChannelDashboardView);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).SetIsLocalType();
                break;

                case 32:// TelsaLor.App.ChannelHistoryView
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl"));
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).Activator = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.Activator(Activate_32_ChannelHistoryView);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).StaticInitializer = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.StaticInitializer(StaticInitializer_32_ChannelHistoryView);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).SetIsLocalType();
                break;

                case 33:// Microsoft.UI.Xaml.Controls.DropDownButton
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Button"));
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).Activator = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.Activator(Activate_33_DropDownButton);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).StaticInitializer = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.StaticInitializer(StaticInitializer_33_DropDownButton);
                break;

                case 34:
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlSystemBaseType(typeName, userType);
                break;

                case 35:// TelsaLor.App.ChannelMembersView
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl"));
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).Activator = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.Activator(Activate_35_ChannelMembersView);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).StaticInitializer = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.StaticInitializer(StaticInitializer_35_ChannelMembersView);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).SetIsLocalType();
                break;

                case 36:// TelsaLor.App.FitPanel
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Panel"));
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).Activator = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.Activator(Activate_36_FitPanel);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).StaticInitializer = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.StaticInitializer(StaticInitializer_36_FitPanel);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("Spacing");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("FitMinWidth");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).SetIsLocalType();
                break;

                case 37:
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlSystemBaseType(typeName, userType);
                break;

                case 38:// TelsaLor.App.WrapPanel
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Panel"));
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).Activator = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.Activator(Activate_38_WrapPanel);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).StaticInitializer = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.StaticInitializer(StaticInitializer_38_WrapPanel);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("HorizontalSpacing");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("VerticalSpacing");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).SetIsLocalType();
                break;

                case 39:// TelsaLor.App.ChannelResponseView
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl"));
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).Activator = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.Activator(Activate_39_ChannelResponseView);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).StaticInitializer = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.StaticInitializer(StaticInitializer_39_ChannelResponseView);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).SetIsLocalType();
                break;

                case 40:// TelsaLor.App.ChannelSettingsView
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl"));
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).Activator = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.Activator(Activate_40_ChannelSettingsView);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).StaticInitializer = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.StaticInitializer(StaticInitializer_40_ChannelSettingsView);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).SetIsLocalType();
                break;

                case 41:// TelsaLor.App.EmojiPickerButton
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl"));
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).Activator = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.Activator(Activate_41_EmojiPickerButton);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).StaticInitializer = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.StaticInitializer(StaticInitializer_41_EmojiPickerButton);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).SetIsLocalType();
                break;

                case 42:// TelsaLor.App.ChannelThreadView
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl"));
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).Activator = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.Activator(Activate_42_ChannelThreadView);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).StaticInitializer = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.StaticInitializer(StaticInitializer_42_ChannelThreadView);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).SetIsLocalType();
                break;

                case 43:// TelsaLor.App.InvitationCard
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl"));
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).Activator = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.Activator(Activate_43_InvitationCard);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).StaticInitializer = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.StaticInitializer(StaticInitializer_43_InvitationCard);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).SetIsLocalType();
                break;

                case 44:// Microsoft.UI.Xaml.Controls.InfoBadge
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Control"));
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).Activator = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.Activator(Activate_44_InfoBadge);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).StaticInitializer = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.StaticInitializer(StaticInitializer_44_InfoBadge);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("Value");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("IconSource");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("TemplateSettings");
                break;

                case 45:
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlSystemBaseType(typeName, userType);
                break;

                case 46:// Microsoft.UI.Xaml.Controls.InfoBadgeTemplateSettings
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.DependencyObject"));
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).StaticInitializer = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.StaticInitializer(StaticInitializer_46_InfoBadgeTemplateSettings);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).SetIsReturnTypeStub();
                break;

                case 47:// TelsaLor.App.NavPane
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl"));
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).Activator = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.Activator(Activate_47_NavPane);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).StaticInitializer = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.StaticInitializer(StaticInitializer_47_NavPane);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("ViewModel");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).SetIsLocalType();
                break;

                case 48:// TelsaLor.App.ShellViewModel
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType(this, typeName, userType, GetXamlTypeByName("CommunityToolkit.Mvvm.ComponentModel.ObservableObject"));
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).StaticInitializer = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.StaticInitializer(StaticInitializer_48_ShellViewModel);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).SetIsReturnTypeStub();
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).SetIsLocalType();
                break;

                case 49:// CommunityToolkit.Mvvm.ComponentModel.ObservableObject
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).StaticInitializer = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.StaticInitializer(StaticInitializer_49_ObservableObject);
                break;

                case 50:// TelsaLor.App.RecipientPreview
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl"));
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).Activator = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.Activator(Activate_50_RecipientPreview);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).StaticInitializer = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.StaticInitializer(StaticInitializer_50_RecipientPreview);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).SetIsLocalType();
                break;

                case 51:// Microsoft.UI.Xaml.Controls.InfoBar
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Control"));
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).Activator = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.Activator(Activate_51_InfoBar);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).StaticInitializer = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.StaticInitializer(StaticInitializer_51_InfoBar);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).SetContentPropertyName("Microsoft.UI.Xaml.Controls.InfoBar.Content");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("Content");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("Severity");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("IsOpen");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("IsClosable");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("ActionButton");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("CloseButtonCommand");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("CloseButtonCommandParameter");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("CloseButtonStyle");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("ContentTemplate");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("IconSource");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("IsIconVisible");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("Message");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("TemplateSettings");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("Title");
                break;

                case 52:// Microsoft.UI.Xaml.Controls.InfoBarSeverity
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType(this, typeName, userType, GetXamlTypeByName("System.Enum"));
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).StaticInitializer = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.StaticInitializer(StaticInitializer_52_InfoBarSeverity);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddEnumValue("Informational", global::Microsoft.UI.Xaml.Controls.InfoBarSeverity.Informational);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddEnumValue("Success", global::Microsoft.UI.Xaml.Controls.InfoBarSeverity.Success);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddEnumValue("Warning", global::Microsoft.UI.Xaml.Controls.InfoBarSeverity.Warning);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddEnumValue("Error", global::Microsoft.UI.Xaml.Controls.InfoBarSeverity.Error);
                break;

                case 53:
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlSystemBaseType(typeName, userType);
                break;

                case 54:
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlSystemBaseType(typeName, userType);
                break;

                case 55:// Microsoft.UI.Xaml.Controls.InfoBarTemplateSettings
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.DependencyObject"));
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).StaticInitializer = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.StaticInitializer(StaticInitializer_55_InfoBarTemplateSettings);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).SetIsReturnTypeStub();
                break;

                case 56:// Microsoft.UI.Xaml.Controls.ProgressBar
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Primitives.RangeBase"));
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).Activator = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.Activator(Activate_56_ProgressBar);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).StaticInitializer = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.StaticInitializer(StaticInitializer_56_ProgressBar);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("IsIndeterminate");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("ShowError");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("ShowPaused");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("TemplateSettings");
                break;

                case 57:
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlSystemBaseType(typeName, userType);
                break;

                case 58:// Microsoft.UI.Xaml.Controls.ProgressBarTemplateSettings
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.DependencyObject"));
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).StaticInitializer = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.StaticInitializer(StaticInitializer_58_ProgressBarTemplateSettings);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).SetIsReturnTypeStub();
                break;

                case 59:// TelsaLor.App.Dialogs.AddCodeDialog
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ContentDialog"));
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).Activator = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.Activator(Activate_59_AddCodeDialog);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).StaticInitializer = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.StaticInitializer(StaticInitializer_59_AddCodeDialog);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).SetIsLocalType();
                break;

                case 60:
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlSystemBaseType(typeName, userType);
                break;

                case 61:// TelsaLor.App.Dialogs.BackupExportDialog
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ContentDialog"));
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).Activator = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.Activator(Activate_61_BackupExportDialog);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).StaticInitializer = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.StaticInitializer(StaticInitializer_61_BackupExportDialog);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).SetIsLocalType();
                break;

                case 62:// TelsaLor.App.Dialogs.BackupImportDialog
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ContentDialog"));
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).Activator = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.Activator(Activate_62_BackupImportDialog);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).StaticInitializer = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.StaticInitializer(StaticInitializer_62_BackupImportDialog);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).SetIsLocalType();
                break;

                case 63:// TelsaLor.App.Dialogs.ChannelCreateDialog
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ContentDialog"));
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).Activator = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.Activator(Activate_63_ChannelCreateDialog);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).StaticInitializer = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.StaticInitializer(StaticInitializer_63_ChannelCreateDialog);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("CreatedId");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).SetIsLocalType();
                break;

                case 64:// TelsaLor.App.Dialogs.ComposerDialog
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ContentDialog"));
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).StaticInitializer = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.StaticInitializer(StaticInitializer_64_ComposerDialog);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).SetIsLocalType();
                break;

                case 65:// TelsaLor.App.Dialogs.ContactDialog
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ContentDialog"));
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).Activator = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.Activator(Activate_65_ContactDialog);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).StaticInitializer = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.StaticInitializer(StaticInitializer_65_ContactDialog);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).SetIsLocalType();
                break;

                case 66:// Microsoft.UI.Xaml.Controls.NumberBox
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Control"));
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).Activator = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.Activator(Activate_66_NumberBox);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).StaticInitializer = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.StaticInitializer(StaticInitializer_66_NumberBox);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("Header");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("Minimum");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("Maximum");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("SpinButtonPlacementMode");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("AcceptsExpression");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("Description");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("HeaderTemplate");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("IsWrapEnabled");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("LargeChange");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("NumberFormatter");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("PlaceholderText");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("PreventKeyboardDisplayOnProgrammaticFocus");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("SelectionFlyout");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("SelectionHighlightColor");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("SmallChange");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("Text");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("TextReadingOrder");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("ValidationMode");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("Value");
                break;

                case 67:// Microsoft.UI.Xaml.Controls.NumberBoxSpinButtonPlacementMode
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType(this, typeName, userType, GetXamlTypeByName("System.Enum"));
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).StaticInitializer = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.StaticInitializer(StaticInitializer_67_NumberBoxSpinButtonPlacementMode);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddEnumValue("Hidden", global::Microsoft.UI.Xaml.Controls.NumberBoxSpinButtonPlacementMode.Hidden);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddEnumValue("Compact", global::Microsoft.UI.Xaml.Controls.NumberBoxSpinButtonPlacementMode.Compact);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddEnumValue("Inline", global::Microsoft.UI.Xaml.Controls.NumberBoxSpinButtonPlacementMode.Inline);
                break;

                case 68:// Microsoft.UI.Xaml.Controls.INumberFormatter2
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType(this, typeName, userType, null);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).StaticInitializer = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.StaticInitializer(StaticInitializer_68_INumberFormatter2);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).SetIsReturnTypeStub();
                break;

                case 69:
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlSystemBaseType(typeName, userType);
                break;

                case 70:
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlSystemBaseType(typeName, userType);
                break;

                case 71:
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlSystemBaseType(typeName, userType);
                break;

                case 72:// Microsoft.UI.Xaml.Controls.NumberBoxValidationMode
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType(this, typeName, userType, GetXamlTypeByName("System.Enum"));
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).StaticInitializer = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.StaticInitializer(StaticInitializer_72_NumberBoxValidationMode);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddEnumValue("InvalidInputOverwritten", global::Microsoft.UI.Xaml.Controls.NumberBoxValidationMode.InvalidInputOverwritten);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddEnumValue("Disabled", global::Microsoft.UI.Xaml.Controls.NumberBoxValidationMode.Disabled);
                break;

                case 73:// TelsaLor.App.Dialogs.DDayEditDialog
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ContentDialog"));
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).Activator = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.Activator(Activate_73_DDayEditDialog);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).StaticInitializer = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.StaticInitializer(StaticInitializer_73_DDayEditDialog);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).SetIsLocalType();
                break;

                case 74:// TelsaLor.App.Dialogs.InvitationDialog
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ContentDialog"));
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).StaticInitializer = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.StaticInitializer(StaticInitializer_74_InvitationDialog);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).SetIsLocalType();
                break;

                case 75:// TelsaLor.App.Dialogs.LoginDialog
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ContentDialog"));
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).Activator = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.Activator(Activate_75_LoginDialog);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).StaticInitializer = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.StaticInitializer(StaticInitializer_75_LoginDialog);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("Outcome");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).SetIsLocalType();
                break;

                case 76:// TelsaLor.App.Dialogs.AccountDialogOutcome
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType(this, typeName, userType, GetXamlTypeByName("System.Enum"));
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).StaticInitializer = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.StaticInitializer(StaticInitializer_76_AccountDialogOutcome);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddEnumValue("None", global::TelsaLor.App.Dialogs.AccountDialogOutcome.None);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddEnumValue("Done", global::TelsaLor.App.Dialogs.AccountDialogOutcome.Done);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddEnumValue("WantsSignup", global::TelsaLor.App.Dialogs.AccountDialogOutcome.WantsSignup);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddEnumValue("WantsLogin", global::TelsaLor.App.Dialogs.AccountDialogOutcome.WantsLogin);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).SetIsLocalType();
                break;

                case 77:// TelsaLor.App.Dialogs.RemindDialog
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ContentDialog"));
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).StaticInitializer = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.StaticInitializer(StaticInitializer_77_RemindDialog);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).SetIsLocalType();
                break;

                case 78:// TelsaLor.App.Dialogs.SignupDialog
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ContentDialog"));
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).Activator = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.Activator(Activate_78_SignupDialog);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).StaticInitializer = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.StaticInitializer(StaticInitializer_78_SignupDialog);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("Outcome");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("SignupSource");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).SetIsLocalType();
                break;

                case 79:// TelsaLor.App.Dialogs.TodoEditDialog
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ContentDialog"));
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).Activator = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.Activator(Activate_79_TodoEditDialog);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).StaticInitializer = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.StaticInitializer(StaticInitializer_79_TodoEditDialog);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).SetIsLocalType();
                break;

                case 80:// Microsoft.UI.Xaml.Media.MicaBackdrop
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Media.SystemBackdrop"));
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).Activator = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.Activator(Activate_80_MicaBackdrop);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).StaticInitializer = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.StaticInitializer(StaticInitializer_80_MicaBackdrop);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("Kind");
                break;

                case 81:
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlSystemBaseType(typeName, userType);
                break;

                case 82:// Microsoft.UI.Composition.SystemBackdrops.MicaKind
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType(this, typeName, userType, GetXamlTypeByName("System.Enum"));
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).StaticInitializer = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.StaticInitializer(StaticInitializer_82_MicaKind);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddEnumValue("Base", global::Microsoft.UI.Composition.SystemBackdrops.MicaKind.Base);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddEnumValue("BaseAlt", global::Microsoft.UI.Composition.SystemBackdrops.MicaKind.BaseAlt);
                break;

                case 83:// TelsaLor.App.MainWindow
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Window"));
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).Activator = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.Activator(Activate_83_MainWindow);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).StaticInitializer = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.StaticInitializer(StaticInitializer_83_MainWindow);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("ViewModel");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("VisibleUpdate");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).SetIsLocalType();
                break;

                case 84:
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlSystemBaseType(typeName, userType);
                break;

                case 85:// AppRelease
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).StaticInitializer = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.StaticInitializer(StaticInitializer_85_AppRelease);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).SetIsReturnTypeStub();
                break;

                case 86:// TelsaLor.App.Pages.CalendarPage
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).Activator = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.Activator(Activate_86_CalendarPage);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).StaticInitializer = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.StaticInitializer(StaticInitializer_86_CalendarPage);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).SetIsLocalType();
                break;

                case 87:
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlSystemBaseType(typeName, userType);
                break;

                case 88:// TelsaLor.App.Pages.DDayPage
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).Activator = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.Activator(Activate_88_DDayPage);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).StaticInitializer = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.StaticInitializer(StaticInitializer_88_DDayPage);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).SetIsLocalType();
                break;

                case 89:// Microsoft.UI.Xaml.Controls.WebView2
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.FrameworkElement"));
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).Activator = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.Activator(Activate_89_WebView2);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).StaticInitializer = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.StaticInitializer(StaticInitializer_89_WebView2);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("CanGoBack");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("CanGoForward");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("CoreWebView2");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("DefaultBackgroundColor");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("Source");
                break;

                case 90:// Microsoft.Web.WebView2.Core.CoreWebView2
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).StaticInitializer = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.StaticInitializer(StaticInitializer_90_CoreWebView2);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).SetIsReturnTypeStub();
                break;

                case 91:// Windows.UI.Color
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType(this, typeName, userType, GetXamlTypeByName("System.ValueType"));
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).StaticInitializer = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.StaticInitializer(StaticInitializer_91_Color);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).SetIsReturnTypeStub();
                break;

                case 92:// System.Uri
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).StaticInitializer = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.StaticInitializer(StaticInitializer_92_Uri);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).SetIsReturnTypeStub();
                break;

                case 93:// TelsaLor.App.Pages.DeveloperPage
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).Activator = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.Activator(Activate_93_DeveloperPage);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).StaticInitializer = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.StaticInitializer(StaticInitializer_93_DeveloperPage);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).SetIsLocalType();
                break;

                case 94:// TelsaLor.App.Pages.InboxPage
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).Activator = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.Activator(Activate_94_InboxPage);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).StaticInitializer = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.StaticInitializer(StaticInitializer_94_InboxPage);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("ChannelName");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("ChannelSub");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("ChannelInitial");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("AvatarBackground");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("HasNoChannelIcon");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("Sections");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("IsEmpty");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("IsEnded");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("EndedTitle");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("EndedBody");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("EndedError");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("Unsubscribing");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).SetIsLocalType();
                break;

                case 95:
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlSystemBaseType(typeName, userType);
                break;

                case 96:// System.Collections.Generic.IReadOnlyList
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType(this, typeName, userType, null);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).StaticInitializer = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.StaticInitializer(StaticInitializer_96_IReadOnlyList);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).SetIsReturnTypeStub();
                break;

                case 97:// TelsaLor.App.Pages.MyChannelPage
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).Activator = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.Activator(Activate_97_MyChannelPage);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).StaticInitializer = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.StaticInitializer(StaticInitializer_97_MyChannelPage);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).SetIsLocalType();
                break;

                case 98:// TelsaLor.App.Pages.PlaceholderPage
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).Activator = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.Activator(Activate_98_PlaceholderPage);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).StaticInitializer = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.StaticInitializer(StaticInitializer_98_PlaceholderPage);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).SetIsLocalType();
                break;

                case 99:// Microsoft.UI.Xaml.Controls.Expander
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ContentControl"));
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).Activator = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.Activator(Activate_99_Expander);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).StaticInitializer = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.StaticInitializer(StaticInitializer_99_Expander);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("Header");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("ExpandDirection");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("HeaderTemplate");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("HeaderTemplateSelector");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("IsExpanded");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("TemplateSettings");
                break;

                case 100:// Microsoft.UI.Xaml.Controls.ExpandDirection
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType(this, typeName, userType, GetXamlTypeByName("System.Enum"));
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).StaticInitializer = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.StaticInitializer(StaticInitializer_100_ExpandDirection);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddEnumValue("Down", global::Microsoft.UI.Xaml.Controls.ExpandDirection.Down);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddEnumValue("Up", global::Microsoft.UI.Xaml.Controls.ExpandDirection.Up);
                break;

                case 101:
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlSystemBaseType(typeName, userType);
                break;

                case 102:// Microsoft.UI.Xaml.Controls.ExpanderTemplateSettings
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.DependencyObject"));
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).StaticInitializer = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.StaticInitializer(StaticInitializer_102_ExpanderTemplateSettings);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).SetIsReturnTypeStub();
                break;

                case 103:// TelsaLor.App.Pages.SettingsPage
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).Activator = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.Activator(Activate_103_SettingsPage);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).StaticInitializer = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.StaticInitializer(StaticInitializer_103_SettingsPage);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).SetIsLocalType();
                break;

                case 104:// TelsaLor.App.Pages.TodoPage
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).Activator = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.Activator(Activate_104_TodoPage);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).StaticInitializer = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.StaticInitializer(StaticInitializer_104_TodoPage);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).SetIsLocalType();
                break;

                case 105:// TelsaLor.App.BoolToVisibilityConverter
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).Activator = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.Activator(Activate_105_BoolToVisibilityConverter);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).StaticInitializer = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.StaticInitializer(StaticInitializer_105_BoolToVisibilityConverter);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).SetIsLocalType();
                break;

                case 106:// TelsaLor.App.GoodBadBackgroundConverter
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).Activator = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.Activator(Activate_106_GoodBadBackgroundConverter);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).StaticInitializer = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.StaticInitializer(StaticInitializer_106_GoodBadBackgroundConverter);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).SetIsLocalType();
                break;

                case 107:// TelsaLor.App.GoodBadForegroundConverter
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).Activator = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.Activator(Activate_107_GoodBadForegroundConverter);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).StaticInitializer = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.StaticInitializer(StaticInitializer_107_GoodBadForegroundConverter);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).SetIsLocalType();
                break;

                case 108:// TelsaLor.App.TodayStickyWindow
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Window"));
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).Activator = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.Activator(Activate_108_TodayStickyWindow);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).StaticInitializer = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.StaticInitializer(StaticInitializer_108_TodayStickyWindow);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("OpenTodo");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("AddTodo");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("Scale");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).SetIsLocalType();
                break;

                case 109:// System.Action
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType(this, typeName, userType, GetXamlTypeByName("System.MulticastDelegate"));
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).StaticInitializer = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.StaticInitializer(StaticInitializer_109_Action);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).SetIsReturnTypeStub();
                break;

                case 110:// System.MulticastDelegate
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType(this, typeName, userType, GetXamlTypeByName("System.Delegate"));
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).StaticInitializer = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.StaticInitializer(StaticInitializer_110_MulticastDelegate);
                break;

                case 111:// System.Delegate
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).StaticInitializer = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.StaticInitializer(StaticInitializer_111_Delegate);
                break;

                case 112:// Microsoft.UI.Xaml.Media.DesktopAcrylicBackdrop
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Media.SystemBackdrop"));
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).Activator = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.Activator(Activate_112_DesktopAcrylicBackdrop);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).StaticInitializer = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.StaticInitializer(StaticInitializer_112_DesktopAcrylicBackdrop);
                break;

                case 113:// TelsaLor.App.TrayFlyoutWindow
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Window"));
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).Activator = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.Activator(Activate_113_TrayFlyoutWindow);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).StaticInitializer = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.StaticInitializer(StaticInitializer_113_TrayFlyoutWindow);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("OpenChannel");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("OpenAll");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("OpenSettings");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("Exit");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("OpenDDay");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("OpenTodo");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("OpenOperatorResponse");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("PendingUpdate");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("DismissUpdate");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).SetIsLocalType();
                break;

                case 114:// System.Action
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType(this, typeName, userType, GetXamlTypeByName("System.MulticastDelegate"));
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).StaticInitializer = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.StaticInitializer(StaticInitializer_114_Action);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).SetIsReturnTypeStub();
                break;

                case 115:// System.Action
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType(this, typeName, userType, GetXamlTypeByName("System.MulticastDelegate"));
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).StaticInitializer = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.StaticInitializer(StaticInitializer_115_Action);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).SetIsReturnTypeStub();
                break;

                case 116:// System.Func
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType(this, typeName, userType, GetXamlTypeByName("System.MulticastDelegate"));
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).StaticInitializer = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.StaticInitializer(StaticInitializer_116_Func);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).SetIsReturnTypeStub();
                break;

                case 117:// Microsoft.UI.Xaml.Controls.TreeViewNode
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.DependencyObject"));
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).Activator = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.Activator(Activate_117_TreeViewNode);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).StaticInitializer = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.StaticInitializer(StaticInitializer_117_TreeViewNode);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("Children");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("Content");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("Depth");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("HasChildren");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("HasUnrealizedChildren");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("IsExpanded");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).AddMemberName("Parent");
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).SetIsBindable();
                break;

                case 118:// System.Collections.Generic.IList<Microsoft.UI.Xaml.Controls.TreeViewNode>
                xamlType = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType(this, typeName, userType, null);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).StaticInitializer = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.StaticInitializer(StaticInitializer_118_IList);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).CollectionAdd = new global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.AddToCollection(VectorAdd_118_IList);
                ((global::TelsaLor.App.TelsaLor_App_XamlTypeInfo.XamlUserType)xamlType).SetIsReturnTypeStub();
                break;
            }
            return xamlType;
        }
    }
}
#pragma warning restore 108
#pragma warning restore 114
