/*
 * Part of a WPF settings window: a nested helper drives one Pear Desktop compatibility panel, and
 * the window methods below save settings and test the connection. The helper asks
 * PearCompatibility.Status about its folder and keeps the answer in mode. ShowStatus rebuilds the
 * status text and the action button from that answer. Compatibility reads the same cached mode to
 * decide between applying and restoring, then runs the change on a worker thread. Saving compares
 * a fingerprint of the captured settings with savedFields and skips the handler when nothing
 * changed. The saving flag blocks overlapping saves, and TestConnection keeps its controls
 * disabled while connectHandler runs.
 */
using Microsoft.Win32;
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using MelvaVio.YTMusic;
using System.Windows.Documents;
using System.Windows.Media.Animation;
namespace MelvaVio.YTMusic{
internal sealed partial class YTMusicSettingsView:Window{
 /// <summary>
 /// The owning view fills these fields. mode must hold a status from ShowStatus before the action
 /// button is used, because Compatibility uses it to choose between apply and restore.
 /// </summary>
 private sealed class CompatibilitySection{
  public StackPanel panel;
  public TextBlock status;
  public Button action;
  public Hyperlink releases;
  public Button choose;
  public TextBlock intro;
  public TextBlock custom;
  public TextBlock locate;
  public Button supported;
  public string folder;
  public string mode;
  public Action refresh;
  public YTMusicSettingsView view;
  /// <summary>
  /// Reassigns every localized tooltip and instruction text through view.T, so a language switch
  /// can call it again. The phrases passed to HighlightLocation are translated with the same T
  /// call, so they match the text just set.
  /// </summary>
  public void UpdateTips(){
   releases.ToolTip=MouseTip(view.T("See the latest Pear Desktop release","Ver la última versión de Pear Desktop"));
   choose.ToolTip=MouseTip(view.T("Select YouTube Music.exe in your installation folder","Selecciona YouTube Music.exe en la carpeta donde instalaste Pear"));
   view.openPearFolder.ToolTip=MouseTip(view.T("Inspect the detected installation folder","Ver los archivos de la instalación detectada"));
   intro.Text=view.T("If you need Pear, download it from GitHub.","Si necesitas Pear, descárgalo desde GitHub");
   locate.Text=view.T("Optional: open the configured installation folder to inspect its files.","Opcional: usa Abrir Carpeta de Pear para ver los archivos de la ubicación configurada");
   HighlightLocation(locate,new[]{view.T("Open Pear Folder","Abrir Carpeta de Pear")});
   custom.Text=view.T("Choose your installation, select YouTube Music.exe and return to step 1 to apply compatibility.","Pulsa Elegir instalación de Pear, selecciona YouTube Music.exe y vuelve al paso 1 para aplicar la compatibilidad");
   HighlightLocation(custom,new[]{"YouTube Music.exe",view.T("step 1","paso 1")});
  }
  public void UpdateSupported(){
   supported.Content=view.T("Supported versions","Ver Compatibilidades");
   supported.ToolTip=MouseTip(view.T("View compatible Pear versions","Consultar las Versiones Compatibles de Pear"));
  }
  /// <summary>
  /// The label starts empty. Its text is set only when the closure stored in generalTranslations
  /// runs, and it is set again on each later run.
  /// </summary>
  public void AddStep(string en,string es){
   panel.Children.Add(Guide());
   TextBlock label=Ui.Text("",16,Amber,FontWeights.SemiBold);
   view.generalTranslations.Add(()=>label.Text=view.T(en,es));
   panel.Children.Add(label);
  }
  public void ShowStatus(){
   choose.Content=view.T("Choose Pear installation","Elegir instalación de Pear");
   try{
    // When Status throws, mode becomes "" so no branch below matches. The exception message stays
    // as the status text, and the action button collapses.
    mode=PearCompatibility.Status(folder);
   }catch(Exception e){
    mode="";
    status.Text=e.Message;
   }
   // Each known mode replaces the status text. An unrecognised mode string keeps whatever text was
   // there before.
   if(mode=="missing") status.Text=view.T("Pear was not found. Select YouTube Music.exe in its installation folder.","Pulsa Elegir instalación de Pear, selecciona YouTube Music.exe y vuelve al paso 1 para aplicar la compatibilidad");
   if(mode=="unknown") status.Text=view.T("This installation has not been verified.","Esta instalación aún no se ha comprobado.");
   if(mode=="ready") status.Text=view.T("Pear 3.12.1 detected. Close Pear to apply the playback fix.","Pear 3.12.1 detectado. Listo para Aplicar Compatibilidad");
   if(mode=="compatible") status.Text=view.T("Compatibility is active. To restore, recover the original backup folder from the Recycle Bin or reinstall official Pear Desktop 3.12.1.","La compatibilidad sigue activa. Para restaurar, recupera la carpeta de respaldo original de la Papelera o reinstala Pear Desktop 3.12.1 oficial.");
   if(mode=="applied") status.Text=view.T("Pear 3.12.1 · Compatibility applied.","Tu versión de Pear: 3.12.1 | ● Compatibilidad Aplicada");
   if(mode=="previous") status.Text=view.T("Previous fix installed. Restore the original, then apply compatibility to update player controls.","Pear 3.12.1 tiene una edición anterior de nuestra compatibilidad. Para actualizarla, cierra Pear, pulsa Quitar Compatibilidad y después Aplicar Compatibilidad");
   // The capturing group makes Regex.Split keep the matched keywords, so odd indexes are
   // highlighted phrases and even indexes are plain text. For example, "Pear 3.12.1 detected.
   // Close…" splits into "Pear ", "3.12.1" and " detected. Close…".
   string[] parts=Regex.Split(status.Text,"(3\\.12\\.1|edición anterior|Previous fix installed|Quitar Compatibilidad|Aplicar Compatibilidad|● Compatibilidad aplicada|Compatibility applied)",RegexOptions.IgnoreCase);
   status.Inlines.Clear();
   for(int i=0;i<parts.Length;i++){
    var run=new Run(parts[i]);
    // Bold applies only in applied mode, to the version number and to the phrase that carries the
    // bullet.
    if(mode=="applied"&&(parts[i].Contains("●")||parts[i]=="3.12.1")) run.FontWeight=FontWeights.SemiBold;
    // The version and phrases ending in applied or aplicada are green, previous-fix phrases are
    // red, and the remaining keywords are amber.
    if(i%2==1) run.Foreground=Ui.B(parts[i]=="3.12.1"||parts[i].EndsWith("applied",StringComparison.OrdinalIgnoreCase)||parts[i].EndsWith("aplicada",StringComparison.OrdinalIgnoreCase)?Ui.C("#65D596"):parts[i]=="edición anterior"||parts[i]=="Previous fix installed"?Ui.Red:Amber);
    // Only the Spanish action names become links. A click pulses the action button for four
    // seconds, but only when the button is visible and labelled with exactly those words, so a
    // stale link does nothing.
    if(parts[i]=="Quitar Compatibilidad"||parts[i]=="Aplicar Compatibilidad"){
     string target=parts[i];
     var link=new Hyperlink(run){Foreground=Ui.B(Amber)};
     link.Click+=(_,__)=>{
      if(!action.IsVisible||!string.Equals(action.Content as string,target,StringComparison.Ordinal)) return;
      PulseFill(action,new RepeatBehavior(TimeSpan.FromSeconds(4)));
     };
     status.Inlines.Add(link);
    }else status.Inlines.Add(run);
   }
   action.ToolTip=MouseTip(mode=="applied"||mode=="previous"?view.T("Restore the original Pear files from the local backup.","Recupera del respaldo local los archivos originales de Pear"):view.T("Apply the playback fix to the selected installation.","Aplica la corrección de reproducción a la instalación seleccionada."));
   // ready, previous and applied show the button. missing, unknown, compatible and the error case
   // collapse it.
   action.Visibility=mode=="ready"||mode=="previous"||mode=="applied"?Visibility.Visible:Visibility.Collapsed;
   action.Content=mode=="applied"||mode=="previous"?view.T("Restore original files","Quitar Compatibilidad"):view.T("Apply compatibility","Aplicar Compatibilidad");
  }
  /// <summary>
  /// The filter accepts only a file named YouTube Music.exe. folder changes only after
  /// PearInstallation.Select succeeds. InvalidDataException gets a specific hint about
  /// resources/app.asar, and any other exception shows its own message.
  /// </summary>
  public void ChooseInstallation(object sender,RoutedEventArgs e){
   var dialog=new OpenFileDialog{Title=view.T("Select the Pear Desktop executable","Selecciona el Ejecutable de Pear Desktop"),Filter="YouTube Music.exe|YouTube Music.exe",CheckFileExists=true};
   if(dialog.ShowDialog(view)!=true) return;
   try{
    PearInstallation.Select(dialog.FileName);
    folder=PearInstallation.Folder();
    refresh();
   }catch(InvalidDataException){
    view.CompatibilityNotice(view.T("Pear installation","Instalación de Pear"),view.T("Select YouTube Music.exe in a folder containing resources/app.asar.","Selecciona YouTube Music.exe en una carpeta que contenga resources/app.asar."),null,null,null);
   }catch(Exception ex){
    view.CompatibilityNotice(view.T("Pear installation","Instalación de Pear"),ex.Message,null,null,null);
   }
  }
  /// <summary>
  /// This is an async void event handler, so every failure must be caught here. Both buttons are
  /// disabled only after the source path is resolved; if resolving throws, the finally block just
  /// re-enables them.
  /// </summary>
  public async void Compatibility(object sender,RoutedEventArgs e){
   bool restore=mode=="applied"||mode=="previous";
   try{
    string source=restore?PearCompatibility.RestoreSource(folder):PearCompatibility.Backup(folder);
    action.IsEnabled=choose.IsEnabled=false;
    await Task.Run(()=>PearCompatibility.Change(folder,restore));
    // If the window closed during the change, the method skips refresh and the notice. The finally
    // block still re-enables the buttons.
    if(!view.IsVisible) return;
    refresh();
    // The notice links to the directory that holds the backup or restore source.
    view.CompatibilityNotice(restore?view.T("Original files restored","Archivos Originales Restaurados"):view.T("Compatibility applied","Compatibilidad Aplicada"),restore?view.T("Pear is back to its original version. The backup is kept for future use.","Pear volvió a su versión original. El respaldo se conserva para futuras aplicaciones."):view.T("Playback compatibility applied. Your original app.asar is backed up here:","Se aplicó la compatibilidad de reproducción. Guardamos una copia del archivo original de Pear en esta carpeta"),Path.GetDirectoryName(source),null,null);
   }catch(CompatibilityException ex){
    refresh();
    // mode is read after refresh(). compatible reuses the status text, Running, Busy and Backup
    // get their own messages, and Changed or any other problem falls through to the last message.
    string message=mode=="compatible"?status.Text:ex.Problem==CompatibilityProblem.Running?view.T("Close Pear Desktop completely, then try again.","Cierra Pear Desktop por completo y vuelve a intentarlo."):ex.Problem==CompatibilityProblem.Busy?view.T("Another operation is in progress.","Hay otra operación en curso."):ex.Problem==CompatibilityProblem.Backup?view.T("The backup could not be verified.","No se pudo verificar el respaldo."):view.T("The installation has changed. Check its compatibility again.","La instalación ha cambiado. Comprueba de nuevo su compatibilidad.");
    view.CompatibilityNotice(view.T("Pear Desktop compatibility","Compatibilidad de Pear Desktop"),message,null,null,null);
   }catch(Exception ex){
    view.CompatibilityNotice(view.T("Operation failed","Error de compatibilidad"),ex.Message,null,null,null);
   }finally{
    action.IsEnabled=choose.IsEnabled=true;
   }
  }
  /// <summary>
  /// Refreshes only when the panel becomes visible, not when it is hidden.
  /// </summary>
  public void PanelVisibilityChanged(object sender,DependencyPropertyChangedEventArgs e){
   if(panel.IsVisible) refresh();
  }
 }
 async void Save(){
  await SaveChanges(false);
 }
 async void SaveAndClose(){
  await SaveChanges(true);
 }
 /// <summary>
 /// The saving flag makes a second call return while a save is running. When the fingerprint equals
 /// savedFields, the handler is skipped and the method only closes or reports Saved.
 /// </summary>
 async Task SaveChanges(bool exitAfter){
  if(saving) return;
  var snapshot=Capture();
  string requested=SettingsFingerprint(snapshot);
  UpdateSaveIndicator(false);
  if(requested==savedFields){
   if(exitAfter) Close();
   else SetTransientNotice(T("Saved","Guardado"),Amber);
   return;
  }
  saving=true;
  SetTransientNotice(T("Saving…","Guardando…"),Amber);
  bool shouldClose=false;
  try{
   // Safe may yield null. On failure ApplyResult runs and shouldClose stays false, so the window
   // stays open, while finally still clears saving.
   var result=await Task.Run(()=>Safe(()=>saveHandler(snapshot)));
   if(result==null||!result.Success){ApplyResult(result);return;}
   // Falls back to the submitted snapshot when the handler returns no settings.
   var applied=result.Settings??snapshot;
   // The address is updated and closing is allowed only if nothing was edited since the capture.
   // If edits happened during the save, they stay on screen.
   if(SettingsFingerprint()==requested){
    if(address.Text!=applied.PearApiAddress) address.Text=applied.PearApiAddress;
    shouldClose=exitAfter;
   }
   // Later edits are compared with what the handler actually stored, not with what was submitted.
   savedFields=SettingsFingerprint(applied);
   UpdateSaveIndicator(SettingsFingerprint()!=savedFields);
   SetTransientNotice(LocalizeStatus(result.Message),Amber);
  }finally{
   saving=false;
   UpdateSaveIndicator(SettingsFingerprint()!=savedFields);
  }
  // Closing happens after finally, so saving and the indicator are reset first.
  if(shouldClose) Close();
 }
 async void TestConnection(object sender,RoutedEventArgs e){
  // Controls are disabled while a test runs, so this check ignores repeated clicks. The snapshot
  // is taken before the address box is locked.
  if(!connect.IsEnabled) return;
  var snapshot=Capture();
  connect.IsEnabled=resetConnection.IsEnabled=address.IsEnabled=false;
  SetConnectionState(null,T("Connecting to Pear Desktop...","Conectando con Pear Desktop..."));
  try{
   var result=await Task.Run(()=>Safe(()=>connectHandler(snapshot)));
   if(!IsVisible) return;
   // A null result gives an empty message and counts as a failure.
   string message=LocalizeStatus(result==null?"":result.Message);
   bool success=result!=null&&result.Success;
   if(success&&result.Settings!=null) address.Text=result.Settings.PearApiAddress;
   SetConnectionState(success,message);
   SetTransientNotice(success?T("Connection verified.","Conexión verificada."):T("Connection failed.","Falló la conexión."),success?Amber:Ui.Red);
  }finally{connect.IsEnabled=resetConnection.IsEnabled=address.IsEnabled=true;}
 }
}
}
