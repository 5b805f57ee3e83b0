/*
 * Builds and runs a borderless WPF settings window for a YT Music and Streamer.bot integration.
 * The constructor copies callbacks and block data from the model, builds the whole visual tree
 * through BuildShell, and records a saved snapshot so that closing can warn about unsaved edits.
 * BuildShell stacks the title bar, a sidebar, a page host with a bottom notice, and a footer in
 * one grid. The sidebar puts one navigation button in each 51-pixel slot, with an indicator behind
 * them that can be dragged to another slot. Page switches from clicks, drag release and the Loaded
 * event all go through ShowPage.
 */
using System; using System.Collections.Generic; using System.ComponentModel; using System.Globalization; using System.Linq; using System.Runtime.InteropServices; using System.Text; using System.Windows; using System.Windows.Controls; using System.Windows.Controls.Primitives; using System.Windows.Documents; using System.Windows.Input; using System.Windows.Media; using System.Windows.Shapes; using System.Windows.Interop; using System.Windows.Markup;
using System.Windows.Threading; using System.Windows.Media.Animation; using System.Windows.Media.Effects;
namespace MelvaVio.YTMusic { internal sealed partial class YTMusicSettingsView : Window { [DllImport("dwmapi.dll", PreserveSig = true)] private static extern int DwmSetWindowAttribute(IntPtr handle, int attribute, ref int value, int size);
 /// <summary>
 /// The nav and pages dictionaries are keyed by the same page keys ("connection", "general",
 /// "dock", "responses", "help"). While saving is true, the Closing handler cancels every close
 /// request.
 /// </summary>
 private bool saving; readonly Func<YTMusicSettingsModel,SettingsOperationResult> saveHandler; readonly Func<YTMusicSettingsModel,SettingsOperationResult> connectHandler; readonly Func<SettingsOperationResult> resetConnectionHandler; readonly Dictionary<string,Button> nav=new Dictionary<string,Button>(); readonly Dictionary<string,FrameworkElement> pages=new Dictionary<string,FrameworkElement>(); readonly Grid pageHost=new Grid(); string currentPage="connection"; bool spanish; bool portuguese; bool changingLanguage;
 TextBlock connectionTitle,connectionIntro,apiLabel,apiHint,connectionState,connectionHint,generalTitle,languageLabel,languageHint,maxLabel,requestInfo,duplicateInfo,fairInfo,dockTitle,dockIntro,dockServerTitle,dockServerText,responsesTitle,responsesIntro,helpTitle,helpIntro,linksTitle,linksText,supportTitle,supportText,privacyTitle,privacyText,addedLabel,closedLabel,duplicateLabel,noResultLabel,emptyLabel,footerText,savedNotice,connectionNotice; Ellipse connectionIndicator; TextBox address,added,closed,duplicate,noResult,empty; CheckBox requestsOpen,duplicates,fair; ComboBox language;
 /// <summary>
 /// Actions added to generalTranslations set localized text, so that text can be set again whenever
 /// the language changes. artistDetails matches keys case-insensitively; songDetails does not, and
 /// the constructor replaces it with the model's own dictionary.
 /// </summary>
 readonly List<Action> generalTranslations=new List<Action>(); readonly YTMusicSettingsModel blockSource; readonly Action<bool,bool,string,string> changeBlock; string blockedIds; string blockedArtists; TextBox streamLimit; TextBlock streamLabel; Func<string,Dictionary<string,string>> searchArtists; readonly Dictionary<TextBox,CheckBox> switches=new Dictionary<TextBox,CheckBox>(); Dictionary<string,string> songNames; readonly Func<string,bool,MusicSearchItem[]> searchCatalog; readonly Dictionary<string,MusicSearchItem> songDetails=new Dictionary<string,MusicSearchItem>(); readonly Dictionary<string,MusicSearchItem> artistDetails=new Dictionary<string,MusicSearchItem>(StringComparer.OrdinalIgnoreCase); Func<string,Dictionary<string,string>> searchSongs;
 TextBox maxValue,previewCount,durationLimit,skipVotes; CheckBox announce; FrameworkElement chatHeading,announcementsHeading; Button manageBlocks; TextBlock previewLabel,durationLabel,votesLabel,blocksLabel; readonly Dictionary<string,TextBox> messageInputs=new Dictionary<string,TextBox>(); readonly Dictionary<string,TextBlock> messageLabels=new Dictionary<string,TextBlock>(); bool hasVerifiedConnection;
 /// <summary>
 /// savedFields holds the SettingsFingerprint taken at the last saved state; the Closing handler
 /// compares the current fingerprint against it.
 /// </summary>
 Button connect,resetConnection,copyDock,openPearFolder,openDiscord,openLinks,openStreamElements,openPayPal,save,saveExit,reset,exit; DispatcherTimer noticeTimer; Border navigationIndicator; readonly TranslateTransform navigationPosition=new TranslateTransform(); readonly Dictionary<string,System.Windows.Media.Imaging.BitmapImage> coverCache=new Dictionary<string,System.Windows.Media.Imaging.BitmapImage>(); string savedFields; bool dirty; bool checkScheduled;
 /// <summary>
 /// Portuguese is checked first, so it wins if both flags are set; with neither flag set the code
 /// is "en".
 /// </summary>
 string LanguageCode=>portuguese?"pt":spanish?"es":"en";
 /// <summary>
 /// songNames is copied into a new dictionary, but songDetails is the model's instance. The "pt"
 /// check is case-sensitive while "es" is not, so "PT" falls through to English and "ES" selects
 /// Spanish. A null BlockedArtists becomes an empty string.
 /// </summary>
 internal YTMusicSettingsView(YTMusicSettingsModel initial,Func<YTMusicSettingsModel,SettingsOperationResult> saveHandler,Func<YTMusicSettingsModel,SettingsOperationResult> connectHandler,Func<SettingsOperationResult> resetConnectionHandler){this.saveHandler=saveHandler;this.connectHandler=connectHandler;this.resetConnectionHandler=resetConnectionHandler;blockSource=initial;changeBlock=initial.ChangeBlock;searchCatalog=initial.SearchCatalog;searchSongs=initial.SearchSongs;searchArtists=initial.SearchArtists;blockedArtists=initial.BlockedArtists??"";songNames=new Dictionary<string,string>(initial.SongNames);songDetails=initial.SongDetails;portuguese=initial.Language=="pt";spanish=String.Equals(initial.Language,"es",StringComparison.OrdinalIgnoreCase);
// Height is capped by the work area, so on a 600-pixel-high work area the window opens at 600
// rather than 665.
Title="MimeRa - YT Music x Streamerbot v0.1.0";Width=950;Height=Math.Min(665,SystemParameters.WorkArea.Height);MinWidth=820;MinHeight=435;WindowStartupLocation=WindowStartupLocation.CenterScreen;WindowStyle=WindowStyle.None;ResizeMode=ResizeMode.CanResize;WindowParts.ApplyChrome(this,10,true);
WindowParts.AnimateWindow(this,true);
// Runs at SourceInitialized because the native window handle only exists from that point on.
SourceInitialized+=(s,e)=>{
var handle=new WindowInteropHelper(this).Handle;int border=-2;int rounded=2;
DwmSetWindowAttribute(handle,34,ref border,sizeof(int));
DwmSetWindowAttribute(handle,33,ref rounded,sizeof(int));
};
// Styles are keyed by type, so they apply to every ScrollBar, ComboBox, ComboBoxItem and Slider in
// the window. MarkSaved runs before the change handlers are attached, so the initial filling of
// fields does not trigger CheckEdits. On close, discardApproved lets a second close pass once the
// user has agreed to discard. The prompt appears only when the window is visible and the
// fingerprint differs, and any answer other than Yes cancels the close.
Background=Ui.B(Ui.Bg);Foreground=Ui.B(Ui.Foreground);FontFamily=Ui.BodyFont();SnapsToDevicePixels=true;UseLayoutRounding=true;Resources.Add(typeof(ScrollBar),BuildScrollBarStyle());Resources.Add(typeof(ComboBox),BuildComboBoxStyle());Resources.Add(typeof(ComboBoxItem),BuildComboBoxItemStyle());Resources.Add(typeof(Slider),BuildSliderStyle());Content=BuildShell(initial);MarkSaved();AddHandler(TextBoxBase.TextChangedEvent,new TextChangedEventHandler(CheckEdits));AddHandler(ToggleButton.CheckedEvent,new RoutedEventHandler(CheckEdits));AddHandler(ToggleButton.UncheckedEvent,new RoutedEventHandler(CheckEdits));AddHandler(Selector.SelectionChangedEvent,new SelectionChangedEventHandler(CheckEdits));bool discardApproved=false;Closing+=(s,a)=>{if(discardApproved)return;if(saving){a.Cancel=true;return;}if(IsVisible&&SettingsFingerprint()!=savedFields)a.Cancel=BrandedConfirmDialog.Ask(this,T("Unsaved Changes","Cambios sin Guardar"),T("Leave without saving your changes?","¿Salir sin guardar los cambios?"),T("Discard and exit","Descartar y salir"),T("Keep editing","Seguir editando"),true,null,null,true)!=BrandedDialogResult.Yes;discardApproved=!a.Cancel;};
// The first page shown is always "general", whatever currentPage was initialized to.
Loaded+=(s,e)=>{ShowPage("general");}; }
/// <summary>
/// There are four rows: a 58-pixel title bar, a zero-height row, a star-sized body row and a
/// 68-pixel footer. The body starts in the zero-height row and is moved to row 2 later in this
/// method.
/// </summary>
UIElement BuildShell(YTMusicSettingsModel m){var root=new Grid();root.RowDefinitions.Add(new RowDefinition{Height=new GridLength(58)});root.RowDefinitions.Add(new RowDefinition{Height=new GridLength(0)});root.RowDefinitions.Add(new RowDefinition());root.RowDefinitions.Add(new RowDefinition{Height=new GridLength(68)});
// The cast assumes TitleBar returns a Grid. Its first child is removed and the custom header is
// added in its place.
var titleBar=(Grid)BuildTitleBar();titleBar.Height=57;titleBar.Background=Ui.B(Ui.C("#111317"));titleBar.Children.RemoveAt(0);titleBar.Children.Add(BuildHeader());root.Children.Add(new Border{BorderBrush=Ui.B(ShellDivider),BorderThickness=new Thickness(0,0,0,1),Child=titleBar});
var body=new Grid{Margin=new Thickness(0)};body.ColumnDefinitions.Add(new ColumnDefinition{Width=new GridLength(178)});body.ColumnDefinitions.Add(new ColumnDefinition());Grid.SetRow(body,1);root.Children.Add(body);
var nav=new Border{Background=Ui.B(Ui.C("#15171C")),BorderBrush=Ui.B(ShellDivider),BorderThickness=new Thickness(0,0,1,0),Padding=new Thickness(0),Child=BuildNavigation()};body.Children.Add(nav);
// This depends on BuildPages having created connectionNotice. pageHost is detached from the border
// before it joins the DockPanel, because a WPF element can have only one parent. The notice docks
// at the bottom, and pageHost, as the last child, fills the remaining space.
var host=new Border{Background=Ui.B(Ui.C("#101216")),CornerRadius=new CornerRadius(0),ClipToBounds=true,Child=pageHost};Grid.SetColumn(host,1);body.Children.Add(host);BuildPages(m);var hostPanel=new DockPanel();host.Child=null;DockPanel.SetDock(connectionNotice,Dock.Bottom);hostPanel.Children.Add(connectionNotice);hostPanel.Children.Add(pageHost);host.Child=hostPanel;Grid.SetRow(body,2);
// UpdateLanguage is called only after the pages and footer exist.
var footer=BuildFooter();Grid.SetRow(footer,3);root.Children.Add(footer);UpdateLanguage();return new Border{Background=Ui.B(Ui.Bg),BorderThickness=new Thickness(0),CornerRadius=new CornerRadius(0),ClipToBounds=true,Child=root};}
UIElement BuildTitleBar(){return WindowParts.TitleBar(this,"MimeRa - YT Music x Streamerbot v0.1.0",true);}
/// <summary>
/// The icon is drawn on a 252-unit canvas and scaled down to 36 pixels. The ring is centred because
/// 48 + 156/2 = 126, which is half of 252. The credit text is registered in generalTranslations so
/// it follows language changes.
/// </summary>
UIElement BuildHeader(){var p=new StackPanel{IsHitTestVisible=false,Orientation=Orientation.Horizontal,VerticalAlignment=VerticalAlignment.Center,Margin=new Thickness(16,0,0,0)};var icon=new Canvas{Width=252,Height=252};icon.Children.Add(new Ellipse{Width=252,Height=252,Fill=Ui.B(Ui.C("#FF0033"))});var ring=new Ellipse{Width=156,Height=156,Stroke=Brushes.White,StrokeThickness=10};Canvas.SetLeft(ring,48);Canvas.SetTop(ring,48);icon.Children.Add(ring);icon.Children.Add(new Path{Data=Geometry.Parse("M99,84 L172,126 L99,168 Z"),Fill=Brushes.White});p.Children.Add(new Viewbox{Width=36,Height=36,Child=icon,Margin=new Thickness(0,0,14,0)});var text=new StackPanel();var title=new TextBlock{FontFamily=new FontFamily("Segoe UI"),FontSize=21,FontWeight=FontWeights.Bold};title.Inlines.Add(new Run("YT Music × Streamer.bot"));title.Inlines.Add(new Run("   v0.1.0"){FontSize=12,FontWeight=FontWeights.Normal,Foreground=Ui.B(Ui.Muted)});text.Children.Add(title);var credit=new TextBlock{FontFamily=new FontFamily("Segoe UI"),FontSize=13};generalTranslations.Add(()=>credit.Text=T("by MimeRa","por MimeRa"));text.Children.Add(credit);p.Children.Add(text);return p;}
/// <summary>
/// Unrecognized glyphs fall back to the default path. The stroke is bound to the Foreground of the
/// nearest Button ancestor, so the icon takes on the button's colour. NavLabel splits the Spanish
/// "Respuestas de Chat" over two lines to fit the 88-pixel width. The indicator height of 51
/// matches the slot size that the drag code assumes.
/// </summary>
static FrameworkElement ConsoleIcon(string glyph,bool standalone=false){string d;switch(glyph){case "\uE71B":d="M10,13 A5,5 0 0 0 17.5,13.5 L21,10 A5,5 0 0 0 14,3 L12,5 M14,11 A5,5 0 0 0 6.5,10.5 L3,14 A5,5 0 0 0 10,21 L12,19";break;case "\uE713":d="M8,2 L12,2 13,5 16,4 19,7 17,10 19,13 16,16 13,15 12,18 8,18 7,15 4,16 1,13 3,10 1,7 4,4 7,5 Z M13,10 A3,3 0 1 1 7,10 A3,3 0 1 1 13,10";break;case "\uE7F4":d="M2,3 H18 Q19,3 19,4 V14 H1 V4 Q1,3 2,3 Z M10,14 V18 M6,18 H14";break;case "\uE8BD":d="M5,2 H16 Q19,2 19,6 V12 Q19,15 16,15 H8 L3,19 V15 Q1,14 1,11 V6 Q1,2 5,2 Z";break;case "\uE897":d="M19,10 A9,9 0 1 1 1,10 A9,9 0 1 1 19,10 M7,7 C7,3 15,4 13,8 C12,10 10,10 10,12 M10,14 V15";break;case "\uE7A7":d="M2,3 V8 H7 M3,7 C8,-1 19,4 18,12 C17,20 7,22 3,15";break;case "\uE8BB":d="M3,3 L17,17 M17,3 L3,17";break;default:d="M2,2 H15 L18,5 V18 H2 Z M6,2 V8 H14 V2 M6,18 V12 H14 V18";break;}var p=new Path{Data=Geometry.Parse(d),StrokeThickness=1.6,StrokeLineJoin=PenLineJoin.Round,StrokeStartLineCap=PenLineCap.Round,StrokeEndLineCap=PenLineCap.Round};p.SetBinding(Shape.StrokeProperty,new System.Windows.Data.Binding("Foreground"){RelativeSource=new System.Windows.Data.RelativeSource(System.Windows.Data.RelativeSourceMode.FindAncestor,typeof(Button),1)});return new Viewbox{Width=19,Height=19,Margin=new Thickness(0,0,standalone?0:10,0),Child=p};}static StackPanel NavLabel(string glyph,string text){var p=new StackPanel{Orientation=Orientation.Horizontal};p.Children.Add(ConsoleIcon(glyph,false));p.Children.Add(new TextBlock{FontSize=16,Text=text=="Respuestas de Chat"?"Respuestas\nde Chat":text,FontFamily=new FontFamily("Segoe UI"),FontWeight=FontWeights.SemiBold,Width=88,TextWrapping=TextWrapping.Wrap,VerticalAlignment=VerticalAlignment.Center});return p;}UIElement BuildNavigation(){var panel=new StackPanel();AddNav(panel,"connection");AddNav(panel,"general");AddNav(panel,"dock");AddNav(panel,"responses");AddNav(panel,"help");var root=new Grid();navigationIndicator=new Border{Height=51,VerticalAlignment=VerticalAlignment.Top,Background=Ui.B(Ui.C("#60451F")),BorderBrush=Ui.B(Amber),BorderThickness=new Thickness(5,0,0,0),RenderTransform=navigationPosition,IsHitTestVisible=false};
// The indicator is added before the panel so it renders behind the buttons.
root.Children.Add(navigationIndicator);
// The foreach casts every child of the panel to Button. Both cursors are read from embedded
// resources.
root.Children.Add(panel);var start=0.0;var offset=0.0;bool tracking=false;bool dragging=false;Cursor grab;using(var s=typeof(YTMusicSettingsView).Assembly.GetManifestResourceStream("SG.Grab.cur"))grab=new Cursor(s);foreach(Button item in panel.Children)item.Cursor=grab;Cursor grabbing;using(var s=typeof(YTMusicSettingsView).Assembly.GetManifestResourceStream("SG.Grabbing.cur"))grabbing=new Cursor(s);
panel.QueryCursor+=(s,e)=>{if(tracking&&Mouse.LeftButton==MouseButtonState.Pressed){e.Cursor=grabbing;e.Handled=true;}};
// offset is the press position inside its slot, so the indicator keeps the grab point. For
// example, a press at Y=130 gives offset 28 in slot 2. Tracking starts only above the end of the
// buttons, which with five buttons is 255.
panel.PreviewMouseLeftButtonDown+=(s,e)=>{start=e.GetPosition(panel).Y;offset=start%51;tracking=start<panel.Children.Count*51;Mouse.UpdateCursor();};
// Nothing moves until the system drag distance is passed. Clearing the animation lets the direct Y
// assignment take effect. Y is clamped to 0 through 204 for five slots, and the left border is
// hidden while dragging.
panel.PreviewMouseMove+=(s,e)=>{if(!tracking||e.LeftButton!=MouseButtonState.Pressed){tracking=false;return;}var current=e.GetPosition(panel).Y;if(!dragging&&Math.Abs(current-start)<SystemParameters.MinimumVerticalDragDistance)return;if(!dragging){dragging=true;panel.CaptureMouse();}navigationPosition.BeginAnimation(TranslateTransform.YProperty,null);navigationPosition.Y=Math.Max(0,Math.Min((panel.Children.Count-1)*51,current-offset));navigationIndicator.BorderThickness=new Thickness(0);};
// The drop snaps to the nearest slot: Y=80 gives 80/51 ≈ 1.57, which rounds to 2 and finds the
// "dock" button by reference. Handled stops the release from also raising a button click.
panel.PreviewMouseLeftButtonUp+=(s,e)=>{tracking=false;Mouse.UpdateCursor();if(!dragging)return;var index=(int)Math.Round(navigationPosition.Y/51);dragging=false;panel.ReleaseMouseCapture();e.Handled=true;foreach(var item in nav)if(item.Value==panel.Children[index]){ShowPage(item.Key);break;}};
// If capture is lost in the middle of a drag, ShowPage(currentPage) puts the indicator back on the
// current page.
panel.LostMouseCapture+=(s,e)=>{if(dragging&&!panel.IsMouseCaptured){dragging=false;tracking=false;ShowPage(currentPage);}};
// Registering the same key twice would overwrite that key's nav entry but leave both buttons in
// the panel.
return root;}void AddNav(Panel panel,string key){var button=CreateNavigationButton(key);button.Click+=(s,e)=>ShowPage(key);nav[key]=button;panel.Children.Add(button);}
} }
