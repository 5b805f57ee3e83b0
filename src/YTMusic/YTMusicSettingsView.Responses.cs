/*
 * Builds the settings window's page for editing chat replies, a reusable modal notice dialog, and
 * two actions: one opens the install folder and one writes local dock files. BuildResponses lays
 * the page out in sections of cards. Each card comes from ResponseCard, either directly for five
 * dedicated model properties or through AddResponseFields for keys stored in the Messages
 * dictionary. The returned text boxes are kept in fields and in messageInputs for later reading.
 * Language-dependent text is not fixed at build time but queued as actions in generalTranslations,
 * so replaying that list relabels hints and tooltips and swaps unedited replies. Shell launches
 * and file copies catch their exceptions and show the message through SetTransientNotice instead
 * of throwing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Shapes;
using System.Windows.Threading;
using Path = System.IO.Path;

namespace MelvaVio.YTMusic {
    sealed partial class YTMusicSettingsView : Window {
        /// <summary>
        /// Shows a blocking dialog in one of two layouts. A null message gives the version panel
        /// with the control legend; any other message is shown as scrollable text. A non-null
        /// folder adds a clickable path, and a non-null browserUrl adds a second button that opens
        /// it.
        /// </summary>
        void CompatibilityNotice(string title, string message, string folder, Window owner=null, string browserUrl=null){
            // Width is chosen from the arguments in order: any folder gives 622; otherwise a null
            // message or a browser URL gives 475; a plain message alone gives 425. The height
            // follows the content.
            Window dialog=new Window{Owner=owner??this,Title=title,Width=folder!=null?622:(message==null||browserUrl!=null?475:425),SizeToContent=SizeToContent.Height,
                WindowStyle=WindowStyle.None,ResizeMode=ResizeMode.NoResize,WindowStartupLocation=WindowStartupLocation.CenterOwner,Background=Ui.B(Ui.C("#101216")),
                Foreground=Brushes.White,FontFamily=Ui.BodyFont(),ShowInTaskbar=false};
            WindowParts.ApplyChrome(dialog,8,false); WindowParts.AnimateWindow(dialog,true);
            StackPanel root=new StackPanel(); root.Children.Add(WindowParts.TitleBar(dialog,title,false));
            StackPanel p=new StackPanel{Margin=new Thickness(20,12,20,16)}; root.Children.Add(p);
            Grid versionActions=null;
            if(message==null){
                p.Children.Add(Ui.Text(T("//  Versions","//  Versiones"),20,Amber,FontWeights.Bold));
                p.Children.Add(new Border{Height=1,Background=Ui.B(Amber),Margin=new Thickness(0,6,0,10)});
                StackPanel tested=new StackPanel{Margin=new Thickness(12)};
                tested.Children.Add(Ui.Text("Pear Desktop 3.12.1",18,Ui.Foreground,FontWeights.SemiBold));
                tested.Children.Add(Ui.Text(T("Released November 15, 2026","Lanzamiento · 15 de noviembre de 2026"),14,Ui.Secondary,FontWeights.Normal));
                tested.Children.Add(Ui.Text("●  Compatible",15,Ui.C("#65D596"),FontWeights.SemiBold));
                Border testedVersion=new Border{Child=tested,Background=Ui.B(Ui.C("#1D1F22")),CornerRadius=new CornerRadius(3),
                    VerticalAlignment=VerticalAlignment.Top};
                // The scroll area keeps a fixed 300-pixel height, so the dialog's height stays
                // stable however many version cards it holds.
                ScrollViewer scroll=new ScrollViewer{Content=testedVersion,Height=300,
                    Padding=new Thickness(0,0,9,0),VerticalScrollBarVisibility=ScrollBarVisibility.Auto};
                EnableMiddleScroll(scroll);
                p.Children.Add(scroll);
                Line guide=Guide(); guide.Margin=new Thickness(0,8,0,6); p.Children.Add(guide);
                TextBlock legendTitle=Ui.Text(T("Controls enabled by compatibility","Controles que habilita la Compatibilidad"),15,Ui.Foreground,FontWeights.SemiBold);
                StackPanel legendText=new StackPanel{HorizontalAlignment=HorizontalAlignment.Left};
                legendText.Children.Add(legendTitle);
                StackPanel legend=new StackPanel{HorizontalAlignment=HorizontalAlignment.Center,Margin=new Thickness(0,12,0,12)};
                StackPanel legendRow=null;
                // labels and data are parallel arrays: entry i of data is the icon geometry for
                // labels[i], so both must keep the same length and order.
                string[] labels={T("Shuffle","Reproducción aleatoria"),T("Repeat","Cambiar repetición"),
                    T("Adjust volume","Subir o bajar el Volumen"),T("Mute","Silenciar el reproductor"),
                    T("Like","Me gusta"),T("Dislike","No me gusta"),
                    T("Block and skip","Bloquear y saltar canción"),T("Open artist in Pear","Abrir el artista en Pear")};
                string[] data={
                    "M3 7h2c5 0 7 10 12 10h4m-3-3 3 3-3 3M3 17h2c2 0 3-1 5-4m3-3c2-3 3-3 5-3h3m-3-3 3 3-3 3",
                    "M3 13V9a4 4 0 0 1 4-4h13m-3-3 3 3-3 3M21 11v4a4 4 0 0 1-4 4H4m3 3-3-3 3-3",
                    "M1 9h4l5-5v16l-5-5H1z M16 7h8 M20 3v8 M16 17h8",
                    "M2 9h4l5-5v16l-5-5H2z M15 9l6 6m0-6-6 6",
                    "M7 10l5-7c2 0 2 2 1 6h6c2 0 2 2 1 5l-2 6H7z M3 10v10",
                    "M7 10l5-7c2 0 2 2 1 6h6c2 0 2 2 1 5l-2 6H7z M3 10v10",
                    "M21 12A9 9 0 1 1 3 12A9 9 0 1 1 21 12 M6 6L18 18",
                    "M16 7a4 4 0 1 1-8 0 4 4 0 1 1 8 0 M3 21Q4 12 12 12Q20 12 21 21Z"};
                for(int index=0;index<labels.Length;index++){
                    System.Windows.Shapes.Path glyph=new System.Windows.Shapes.Path{Data=Geometry.Parse(data[index]),Stroke=Ui.B(Amber),StrokeThickness=1.6,
                        Width=19,Height=19,Stretch=Stretch.Uniform};
                    // Entries 4 and 5 share identical geometry, so entry 5 is turned 180 degrees
                    // about its centre to tell the two icons apart.
                    if(index==5){glyph.RenderTransformOrigin=new Point(.5,.5);glyph.RenderTransform=new RotateTransform(180);}
                    Border icon=new Border{Child=glyph,Width=44,Height=34,Margin=new Thickness(3,0,3,0),
                        Background=Ui.B(Ui.Raised),CornerRadius=new CornerRadius(5),ToolTip=MouseTip(labels[index])};
                    AutomationProperties.SetName(icon,labels[index]);
                    // A new centred row starts at every fourth icon. The eight labels therefore
                    // make two rows of four, and only the second row gets the 5-pixel top gap.
                    if(index%4==0){
                        legendRow=new StackPanel{Orientation=Orientation.Horizontal,HorizontalAlignment=HorizontalAlignment.Center,
                            Margin=new Thickness(0,index==0?0:5,0,0)};
                        legend.Children.Add(legendRow);
                    }
                    legendRow.Children.Add(icon);
                }
                // The legend and the buttons share one grid cell. The buttons are added later and
                // aligned to the bottom right, so they sit beside the left-aligned legend instead
                // of below it.
                versionActions=new Grid();
                legendText.Children.Add(legend);
                versionActions.Children.Add(legendText);
                p.Children.Add(versionActions);
            } else {
                TextBlock body=Ui.Text(message,16,Ui.Foreground,FontWeights.Normal); body.TextWrapping=TextWrapping.Wrap;
                p.Children.Add(new ScrollViewer{MaxHeight=225,VerticalScrollBarVisibility=ScrollBarVisibility.Auto,Content=body});
            }
            if(folder!=null){
                // Clicking the path asks the shell to open the folder. A launch failure does not
                // close the dialog; its message goes to the window's transient notice in red.
                Hyperlink link=new Hyperlink(new Run(folder)){Foreground=Ui.B(Amber)}; link.Click+=(_,__)=>{try{Process.Start(new ProcessStartInfo(folder){UseShellExecute=true});}catch(Exception ex){SetTransientNotice(ex.Message,Ui.Red);}};
                TextBlock path=new TextBlock{FontSize=16,TextWrapping=TextWrapping.Wrap,Margin=new Thickness(0,22,0,0)}; path.Inlines.Add(link); p.Children.Add(path);
            }
            // The top gap above the buttons depends on the layout: 4 in the version layout, 25
            // under a folder link, and 16 under plain text.
            StackPanel actions=new StackPanel{Orientation=Orientation.Horizontal,HorizontalAlignment=HorizontalAlignment.Right,Margin=new Thickness(0,message==null?4:(folder!=null?25:16),0,0)};
            // In the version layout the buttons go into the legend grid built above; in every
            // other layout they are appended below the content.
            if(versionActions==null) p.Children.Add(actions); else {
                actions.VerticalAlignment=VerticalAlignment.Bottom; versionActions.Children.Add(actions);
            }
            if(browserUrl!=null){
                Button browser=ConsoleButton(false,false); browser.Content=T("Open in browser","Abrir en el navegador");
                browser.Height=36; browser.Padding=new Thickness(16,0,16,0); browser.Margin=new Thickness(0,0,10,0);
                // Opening the browser also closes the dialog, so the button both acts and
                // dismisses.
                browser.Click+=(_,__)=>{OpenUrl(browserUrl);dialog.Close();}; actions.Children.Add(browser);
            }
            // IsDefault makes Enter press this button. Its caption changes when a browser button
            // sits beside it.
            Button ok=ConsoleButton(false,false); ok.Content=browserUrl==null?T("OK","Aceptar"):T("Done","Listo");
            ok.IsDefault=true; ok.MinWidth=100; ok.Height=36; ok.Padding=new Thickness(16,0,16,0); ok.HorizontalAlignment=HorizontalAlignment.Right; ok.Margin=new Thickness(0);
            // The visibility check keeps a second click from closing the dialog again after it has
            // already gone.
            ok.Click+=(_,__)=>{if(dialog.IsVisible)dialog.Close();}; actions.Children.Add(ok);
            dialog.Content=new Border{Child=root,BorderBrush=Ui.B(ShellDivider),BorderThickness=new Thickness(1)};
            // ShowDialog blocks the caller until the dialog is closed by one of its buttons.
            dialog.ShowDialog();
        }
        /// <summary>
        /// PearInstallation.Folder is called inside the try block, so a failure there also ends in
        /// the red notice. A folder that does not exist gives an amber prompt and stops before any
        /// launch.
        /// </summary>
        void OpenPearFolder(){ try{ string folder=PearInstallation.Folder();
            if(!Directory.Exists(folder)){SetTransientNotice(T("Choose your Pear installation first","Primero elige la instalación de Pear"),Amber);return;}
            Process.Start(new ProcessStartInfo(folder){UseShellExecute=true});
        }catch(Exception ex){SetTransientNotice(ex.Message,Ui.Red);} }
        /// <summary>
        /// Every call rewrites the dock files: the folder is created if missing, and File.Create
        /// replaces any earlier copy.
        /// </summary>
        void CopyDockUrl(){ try{ string folder=Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),"MimeRa","YTMusicDock");Directory.CreateDirectory(folder);
            // The embedded image is saved as favicon.png next to the page files.
            using(Stream s=typeof(YTMusicSettingsView).Assembly.GetManifestResourceStream("MelvaVio.Brand.RalnoTra.png")) using(FileStream f=File.Create(Path.Combine(folder,"favicon.png"))) s.CopyTo(f);
            // Each named resource is copied under its own name. Any failure, such as a resource
            // that cannot be read, jumps to the red notice, and files already written stay on
            // disk.
            foreach(string name in new[]{"styles.css","app.js","index.html"}) using(Stream s=typeof(YTMusicSettingsView).Assembly.GetManifestResourceStream("YTMusic.Dock."+name)) using(FileStream f=File.Create(Path.Combine(folder,name))) s.CopyTo(f);
            // The clipboard receives a file URI for the local index.html, with characters such as
            // spaces percent-encoded by Uri.
            Clipboard.SetText(new Uri(Path.Combine(folder,"index.html")).AbsoluteUri); SetTransientNotice(T("Dock URL copied","URL del dock copiada"),Amber);
        }catch(Exception ex){SetTransientNotice(ex.Message,Ui.Red);} }
        /// <summary>
        /// Builds the page top to bottom. Each section is a heading from GeneralSection, a hint
        /// row, then reply cards. The order of calls sets the on-screen order.
        /// </summary>
        UIElement BuildResponses(YTMusicSettingsModel m){
            // Title and intro start empty; their text is set elsewhere.
            responsesTitle=Ui.Text("",29,Ui.Foreground,FontWeights.Bold);
            StackPanel p=BasePage(responsesTitle);
            responsesIntro=Ui.Text("",16,Ui.Foreground,FontWeights.Normal);
            StackPanel introBody=new StackPanel(); introBody.Children.Add(responsesIntro);
            TextBlock introRule=Ui.Text("",16,Ui.Red,FontWeights.SemiBold); introRule.Margin=new Thickness(0,16,0,0); introBody.Children.Add(introRule);
            generalTranslations.Add(()=>introRule.Text=T("To silence a reply, enter only a hyphen (-) and save.","Para silenciar una respuesta, escribe solo un guion (-) en su campo y guarda los cambios."));
            Border intro=ConsoleRow(introBody); intro.BorderThickness=new Thickness(0); p.Children.Add(intro);
            p.Children.Add(Guide());
            GeneralSection(p,"Song announcements","Anuncios de canción");
            // GeneralSection appends its heading as the page's last child, so reading the last
            // child right after the call captures that heading.
            announcementsHeading=(FrameworkElement)p.Children[p.Children.Count-1];
            // The action clears the inlines before rebuilding them, so each replay replaces the
            // sentence and its link rather than appending a second copy.
            TextBlock note=GeneralHint(); note.Foreground=Brushes.White; generalTranslations.Add(()=>{
                note.Inlines.Clear(); note.Inlines.Add(new Run(T("Enable song announcements in ","Activa los anuncios de canción en ")));
                Hyperlink link=new Hyperlink(new Run("General")){Foreground=Ui.B(Amber)}; link.Click+=(_,__)=>{
                    ShowPage("general");
                    // This work is queued at Loaded priority so it runs after the page switch has
                    // been laid out, when positions and scroll range can be measured.
                    Dispatcher.BeginInvoke(new Action(()=>{ScrollViewer sv=(ScrollViewer)pages["general"];FrameworkElement page=(FrameworkElement)sv.Content;
                        announce.Focus(); sv.UpdateLayout();
                        // target is the heading's vertical offset inside the page, measured from
                        // the page's top edge.
                        double target=chatHeading.TranslatePoint(new Point(0,0),page).Y;
                        // Add only enough space for the heading to park at the top.
                        if(sv.ScrollableHeight<target){Thickness margin=page.Margin;page.Margin=new Thickness(margin.Left,margin.Top,margin.Right,margin.Bottom+target-sv.ScrollableHeight+14);sv.UpdateLayout();}
                        // The page's top margin is added because the offset from TranslatePoint is
                        // measured inside that margin.
                        sv.ScrollToVerticalOffset(target+page.Margin.Top);
                    }),DispatcherPriority.Loaded);
                };
                note.Inlines.Add(link); note.Inlines.Add(new Run(T(" to send these messages when the track changes."," para enviar estos mensajes cuando cambie la canción.")));
            });
            p.Children.Add(ConsoleRow(note));
            // Keys are space-separated and become one card each, in the order given.
            AddResponseFields(p,m,"Announcement RequestedAnnouncement");
            GeneralSection(p,"Song requests","Solicitudes de canciones"); TextBlock requestsNote=GeneralHint();requestsNote.Foreground=Brushes.White;generalTranslations.Add(()=>requestsNote.Text=T("These replies explain what happened when someone used !sr to request a song.","Cuando alguien usa !sr, el bot le indica si su canción entró en la cola o por qué no pudo añadirla."));p.Children.Add(ConsoleRow(requestsNote));
            AddResponseFields(p,m,"RequestsOpened RequestsDisabled Usage");
            // These five replies use dedicated model properties instead of the Messages
            // dictionary, so their boxes and labels are kept in named fields.
            added=ResponseCard(p,m.ResponseRequestAdded,out addedLabel,d=>d.ResponseRequestAdded,"%song% %songName% %position% %artist% %user% %requester%");
            closed=ResponseCard(p,m.ResponseRequestsClosed,out closedLabel,d=>d.ResponseRequestsClosed,"%user% %query%");
            duplicate=ResponseCard(p,m.ResponseDuplicate,out duplicateLabel,d=>d.ResponseDuplicate,"%song% %songName% %artist% %user% %requester%");
            noResult=ResponseCard(p,m.ResponseNoResult,out noResultLabel,d=>d.ResponseNoResult,"%query% %user%");
            empty=ResponseCard(p,m.ResponseQueueEmpty,out emptyLabel,d=>d.ResponseQueueEmpty,"%user%");
            GeneralSection(p,"Limits and blocks","Límites y bloqueos");
            TextBlock limitsHint=GeneralHint();limitsHint.Foreground=Brushes.White;generalTranslations.Add(()=>limitsHint.Text=T("Explain why a request exceeds a limit or is blocked.","Explica por qué una solicitud supera un límite o está bloqueada."));p.Children.Add(ConsoleRow(limitsHint));
            AddResponseFields(p,m,"Limit StreamLimit Blocked ArtistBlocked TooLong UnknownDuration");
            GeneralSection(p,"Song information","Información de la canción");TextBlock infoHint=GeneralHint();infoHint.Foreground=Brushes.White;generalTranslations.Add(()=>infoHint.Text=T("Share the current track and its link.","Comparte la canción que está sonando y su enlace."));p.Children.Add(ConsoleRow(infoHint));
            AddResponseFields(p,m,"NowPlaying SongLink NoPlayback");
            GeneralSection(p,"Playback","Reproducción");TextBlock playbackHint=GeneralHint();playbackHint.Foreground=Brushes.White;generalTranslations.Add(()=>playbackHint.Text=T("Confirm playback commands from chat.","Confirma las órdenes de reproducción del chat."));p.Children.Add(ConsoleRow(playbackHint));
            AddResponseFields(p,m,"Playing Paused Next");
            GeneralSection(p,"Queue","Cola");TextBlock queueHint=GeneralHint();queueHint.Foreground=Brushes.White;generalTranslations.Add(()=>queueHint.Text=T("Show pending requests and their order.","Muestra las solicitudes pendientes y su orden."));p.Children.Add(ConsoleRow(queueHint));
            AddResponseFields(p,m,"Queue Count");
            GeneralSection(p,"Skip votes","Votos para saltar");TextBlock voteHint=GeneralHint();voteHint.Foreground=Brushes.White;generalTranslations.Add(()=>voteHint.Text=T("When someone uses !ytmvote, the bot reports whether voting is open and counts one vote per person.","Cuando alguien usa !ytmvote, el bot indica si se puede votar y cuenta un voto por persona."));p.Children.Add(ConsoleRow(voteHint));
            AddResponseFields(p,m,"VotingOff Vote AlreadyVoted Skipped");
            GeneralSection(p,"Permissions and errors","Permisos y errores");TextBlock permissionHint=GeneralHint();permissionHint.Foreground=Brushes.White;generalTranslations.Add(()=>permissionHint.Text=T("Explain missing permissions and connection errors.","Explica los permisos necesarios y los problemas de conexión."));p.Children.Add(ConsoleRow(permissionHint));
            AddResponseFields(p,m,"Permission Error");
            ((Border)p.Children[p.Children.Count-1]).BorderThickness=new Thickness(0);
            return p;
        }

        void AddResponseFields(Panel parent,YTMusicSettingsModel model,string keys){
            // One defaults instance per call supplies the text for any key that has no stored
            // message.
            YTMusicSettingsModel defaults=YTMusicSettingsModel.Defaults();
            foreach(string key in keys.Split(' ')){
                // Most replies offer %user%, so the switch either replaces this start or appends
                // to it. For example, TooLong yields "%user% %song% %songName% %artist% %limit%".
                // Keys not listed, such as Usage, NoPlayback or Permission, keep only %user%.
                string variables="%user%";
                switch(key){
                // An empty list makes the card hint show the plain-text caption instead of a
                // variable list.
                case "RequestsOpened":case "RequestsDisabled":variables="";break;
                case "Announcement":variables="%song% %songName% %artist% %link%";break;
                case "RequestedAnnouncement":variables="%song% %songName% %artist% %link% %requester%";break;
                case "Blocked":case "ArtistBlocked":case "UnknownDuration":variables+=" %song% %songName% %artist%";break;
                case "TooLong":variables+=" %song% %songName% %artist% %limit%";break;
                case "StreamLimit":case "Limit":variables+=" %limit%";break;
                case "Playing":case "Paused":case "Next":case "AlreadyVoted":case "NowPlaying":case "Skipped":case "SongLink":variables+=" %song% %songName% %artist% %link% %requester%";break;
                case "Queue":variables+=" %queue%";break;case "Count":variables+=" %count%";break;
                case "Vote":variables+=" %votes% %limit% %song% %songName% %artist% %link% %requester%";break;case "Error":variables+=" %error%";break;
                }
                // A stored message wins; otherwise the default is used, so every key passed in
                // must exist in the defaults. Each foreach iteration has its own key, so every d
                // => d.Messages[key] reads its own entry. A repeated key overwrites the earlier
                // box and label in both dictionaries.
                string current; messageInputs[key]=ResponseCard(parent,model.Messages.TryGetValue(key,out current)?current:defaults.Messages[key],out TextBlock label,d=>d.Messages[key],variables); messageLabels[key]=label;
            }
        }
        static Button ResetIconButton(){ Button b=ConsoleButton(false,true); b.Width=38; b.Content=ConsoleIcon("\uE7A7",true);return b; }
        /// <summary>
        /// With Mouse placement the tooltip opens at the pointer, not at the edge of its target.
        /// </summary>
        static ToolTip MouseTip(string text){ ToolTip tip=DarkToolTip(); tip.Content=text;tip.Placement=System.Windows.Controls.Primitives.PlacementMode.Mouse;return tip; }
        /// <summary>
        /// The label doubles as the automation name, so the button is announced with the same text
        /// as its tooltip.
        /// </summary>
        static void SetButtonTip(Button button,string label){ ToolTip tip=DarkToolTip(); tip.Content=label;button.ToolTip=tip;AutomationProperties.SetName(button,label); }
        /// <summary>
        /// Adds one card to parent: a label, then a row with the editor and a reset button, then
        /// the variable hint. It returns the editor so the caller can read the edited text later.
        /// </summary>
        TextBox ResponseCard(Panel parent,string value,out TextBlock label,Func<YTMusicSettingsModel,string> standard,string variables){
            StackPanel content=new StackPanel(); label=Ui.Text("",14,Ui.Foreground,FontWeights.SemiBold); content.Children.Add(label);
            DockPanel row=new DockPanel{Margin=new Thickness(0,16,22,0),HorizontalAlignment=HorizontalAlignment.Stretch};
            // The reset button is docked right before the editor is added, so the editor fills the
            // remaining width.
            Button resetField=ResetIconButton(); resetField.Margin=new Thickness(8,0,0,0);resetField.VerticalAlignment=VerticalAlignment.Center;resetField.MinWidth=32;resetField.Width=32;resetField.Height=32;DockPanel.SetDock(resetField,Dock.Right);row.Children.Add(resetField);
            // Vertical scrolling is switched off so the box grows with its text instead of
            // scrolling inside the card.
            TextBox box=ConsoleInput(value,true); box.MinHeight=44;box.VerticalScrollBarVisibility=ScrollBarVisibility.Disabled;box.Padding=new Thickness(6,3,6,3);box.FontSize=16;
            // The content host exists only once the template is applied, so it is applied first on
            // Loaded; a template without PART_ContentHost is skipped.
            box.Loaded+=(s,e)=>{ box.ApplyTemplate(); ScrollViewer sv=box.Template.FindName("PART_ContentHost",box) as ScrollViewer; if(sv!=null)sv.VerticalAlignment=VerticalAlignment.Center; };
            row.Children.Add(FocusEditor(box)); content.Children.Add(row);
            // The three language defaults are captured once here, when the card is built, and the
            // update closure compares against these copies later.
            string english=standard(YTMusicSettingsModel.Defaults("en")),spanishDefault=standard(YTMusicSettingsModel.Defaults("es")),portugueseDefault=standard(YTMusicSettingsModel.Defaults("pt"));
            // Runs on every language change. A box holding the English, Spanish or Portuguese
            // default is swapped to the default for the active language; any other text is a
            // streamer's edit and is left alone.
            Action update=()=>{ string text=box.Text; bool unchanged=text==english || text==spanishDefault || text==portugueseDefault;
                // When the English default is "-" or starts with the requested-announcement
                // wording, two further fixed texts also count as unedited. A box holding either
                // one is replaced too.
                if(english=="-" || english.StartsWith("Now playing %song%, requested")) unchanged |= text=="Now playing: %song%" || text=="Ahora suena: %song%";
                // The same applies to the queue-limit reply and its two fixed limit texts.
                if(english.StartsWith("%user%, you already have")) unchanged |= text=="Queue limit reached (%limit% per person)." || text=="Límite de solicitudes alcanzado (%limit% por persona).";
                // Only unedited text is overwritten, and it takes the default for LanguageCode at
                // the moment the action runs.
                if(unchanged) box.Text=standard(YTMusicSettingsModel.Defaults(LanguageCode)); }; generalTranslations.Add(update);
            // Reset only changes the box text to the active language's default; nothing here saves
            // it.
            resetField.Click+=(_,__)=>{box.Text=standard(YTMusicSettingsModel.Defaults(LanguageCode));};
            TextBlock hint=GeneralHint();
            // Spaces in the variable list become comma-separators for display, so "%query% %user%"
            // shows as "%query%, %user%".
            generalTranslations.Add(()=>{ hint.Text=variables.Length==0?T("Plain text","Texto libre"):T("Available variables: ","Variables disponibles: ")+variables.Replace(" ",", ");
                SetButtonTip(resetField,T("Restore this response","Restablecer esta respuesta")); });
            hint.Margin=new Thickness(0,16,0,0); content.Children.Add(hint);
            // Right padding is zero because the row already carries a 22-pixel right margin.
            Border card=ConsoleRow(content);card.Padding=new Thickness(16,16,0,16);parent.Children.Add(card);return box;
        }
    }
}
