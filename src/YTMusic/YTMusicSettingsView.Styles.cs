/*
 * Builds the settings window's look and a few small behaviours: parsed XAML and
 * FrameworkElementFactory templates for scroll bars, combo boxes, combo box items and sliders,
 * plus hover animations that find named template parts at run time. Template builders and handlers
 * are tied together only by part names such as "rail", "PART_Track", "handle", "up", "down",
 * "item", "PART_Popup" and "chevron". Each lookup returns quietly when a part is missing, so
 * renaming one in a template turns its animation off without an error. The file also holds a
 * Portuguese text table, animates the language drop-down, sets DWM frame attributes, stops the
 * window closing over unsaved edits, and adds middle-click auto scrolling.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Windows.Interop;
using Path = System.Windows.Shapes.Path;

namespace MelvaVio.YTMusic
{
internal sealed partial class YTMusicSettingsView : Window
{
    private static readonly Color ShellDivider = Ui.C("#414349");
    /// <summary>
    /// Foreground used by the combo box item style when an item is hovered or has keyboard focus.
    /// </summary>
    private static readonly Color Amber = Ui.C("#FFB319");
    /// <summary>
    /// Maps English interface texts to Portuguese, keyed on the exact English wording, including
    /// the single ellipsis character in entries such as "Saving…". A collection initializer calls
    /// Add, so a duplicate key would throw while the class is initialized and the window type would
    /// become unusable. Keep every key unique.
    /// </summary>
    private static readonly Dictionary<string, string> Portuguese = new Dictionary<string, string>
    {
        { "Connection", "Conexão" }, { "General", "Geral" }, { "Chat Responses", "Respostas do Chat" }, { "Help", "Ajuda" },
        { "Authorization", "Autorização" }, { "Pear Desktop API address", "Endereço da API do Pear Desktop" },
        { "Accept Song Requests", "Aceitar pedidos de músicas" },
        { "Active Requests per Person", "Pedidos ativos por pessoa" },
        { "Allow Duplicate Songs", "Permitir músicas repetidas" },
        { "Announce Song Changes in Chat", "Anunciar mudanças de música no chat" },
        { "Maximum Song Duration", "Duração máxima por música" },
        { "Maximum Song Requests per Stream", "Máximo de pedidos por transmissão" },
        { "Queue Preview in Chat", "Resumo da fila no chat" }, { "Votes Required to Skip", "Votos necessários para pular" },
        { "Blocked Songs", "Músicas bloqueadas" }, { "Blocked Artists", "Artistas bloqueados" },
        { "Search catalog", "Pesquisar no catálogo" }, { "Search", "Pesquisar" }, { "Searching…", "Pesquisando…" },
        { "Search by artist or song, then press Enter.", "Pesquise um artista ou uma música e pressione Enter." },
        { "Block", "Bloquear" }, { "Unblock", "Desbloquear" }, { "Clear search", "Limpar pesquisa" }, { "The list is empty.", "A lista está vazia." },
        { "Open in YouTube Music", "Abrir no YouTube Music" }, { "Done", "Concluído" }, { "Save", "Salvar" }, { "Save & Exit", "Salvar e sair" },
        { "Exit", "Sair" }, { "Save and Exit", "Salvar e sair" }, { "Reset", "Redefinir" }, { "Saving…", "Salvando…" },
        { "Saved", "Salvo" }, { "Language", "Idioma" }, { "Interface Language", "Idioma da interface" },
        { "General preferences", "Preferências gerais" }, { "Playback and queue", "Reprodução e fila" }, { "Blocks", "Bloqueios" },
        { "Song announcements", "Anúncios de músicas" }, { "Song requests", "Pedidos de músicas" }, { "Limits and blocks", "Limites e bloqueios" },
        { "Song information", "Informações da música" }, { "Playback", "Reprodução" }, { "Queue", "Fila" }, { "Skip votes", "Votos para pular" },
        { "Permissions and errors", "Permissões e erros" }, { "Enabled", "Ativado" }, { "Disabled", "Desativado" }, { "Connect", "Conectar" },
        { "Edit", "Editar" }, { "Reset connection", "Redefinir conexão" }, { "Fair Request Order", "Ordem justa por solicitante" }, { "Unsaved Changes", "Alterações não salvas" },
        { "Leave without saving your changes?", "Sair sem salvar as alterações?" }, { "Discard and exit", "Descartar e sair" },
        { "Keep editing", "Continuar editando" }, { "Restore this response", "Redefinir esta resposta" }, { "Copy URL", "Copiar URL" },
        { "OBS panel", "Painel do OBS" }, { "WebSocket server", "Servidor WebSocket" }, { "Local connection", "Conexão local" },
        { "Supported versions", "Ver compatibilidade" }, { "Supported Pear versions", "Versões compatíveis do Pear" },
        { "Apply compatibility", "Aplicar compatibilidade" }, { "Restore original files", "Remover compatibilidade" },
        { "Choose Pear installation", "Escolher instalação do Pear" }, { "Open Pear folder", "Abrir pasta do Pear" },
        { "Pear Desktop compatibility", "Compatibilidade do Pear Desktop" }, { "Join my Discord", "Entrar no meu Discord" },
        { "Need Help?", "Precisa de ajuda?" }, { "My Socials", "Minhas redes" }, { "Voluntary Support", "Apoio voluntário" },
        { "Explore my socials", "Ver minhas redes" }, { "If you need Pear, download it from GitHub.", "Se precisar do Pear, baixe-o no GitHub." },
        { "Use the panel to see what is playing, check the queue and control playback.", "Use o painel para ver a música atual, consultar a fila e controlar a reprodução." },
        { "Current song", "Música atual" }, { "Next song", "Próxima música" }, { "Request limit", "Limite de pedidos" },
        { "Requests closed", "Pedidos encerrados" }, { "Queue empty", "Fila vazia" }, { "Already voted", "Voto repetido" },
        { "Cancel", "Cancelar" }, { "Open", "Abrir" }
    };

    /// <summary>
    /// Creates the thin vertical scroll bar style. SetScrollBarHover finds the named elements rail,
    /// PART_Track, handle, up and down by name, so they must keep those names. The template lays
    /// out only a vertical track with 16-pixel arrow rows above and below it.
    /// </summary>
    private static Style BuildScrollBarStyle()
    {
        Style style = (Style)XamlReader.Parse(@"
<Style xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' TargetType='{x:Type ScrollBar}' xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml'>
  <Setter Property='Width' Value='12'/>
  <Setter Property='Background' Value='Transparent'/>
  <Setter Property='Template'>
    <Setter.Value>
      <ControlTemplate TargetType='{x:Type ScrollBar}'>
        <Border x:Name='rail' Background='Transparent' CornerRadius='5' Margin='2,0,0,0'>
          <Grid>
            <Grid.RowDefinitions><RowDefinition Height='16'/><RowDefinition Height='*'/><RowDefinition Height='16'/></Grid.RowDefinitions>
            <Path x:Name='up' Grid.Row='0' Data='M 0 4 L 3.5 0 L 7 4 Z' Fill='#BBBBBB' Width='7' Height='4' HorizontalAlignment='Center' VerticalAlignment='Center' IsHitTestVisible='False' Opacity='0'/>
            <Track x:Name='PART_Track' Grid.Row='1' Orientation='Vertical' IsDirectionReversed='True' Maximum='{TemplateBinding Maximum}' Minimum='{TemplateBinding Minimum}' Value='{Binding Value, RelativeSource={RelativeSource TemplatedParent}, Mode=TwoWay}' ViewportSize='{TemplateBinding ViewportSize}'>
              <Track.DecreaseRepeatButton><RepeatButton Command='ScrollBar.PageUpCommand'><RepeatButton.Template><ControlTemplate TargetType='{x:Type RepeatButton}'><Border Background='Transparent'/></ControlTemplate></RepeatButton.Template></RepeatButton></Track.DecreaseRepeatButton>
              <Track.Thumb><Thumb MinHeight='34'><Thumb.Template><ControlTemplate TargetType='{x:Type Thumb}'><Border x:Name='handle' Background='#999999' Width='3' HorizontalAlignment='Center' CornerRadius='2'/></ControlTemplate></Thumb.Template></Thumb></Track.Thumb>
              <Track.IncreaseRepeatButton><RepeatButton Command='ScrollBar.PageDownCommand'><RepeatButton.Template><ControlTemplate TargetType='{x:Type RepeatButton}'><Border Background='Transparent'/></ControlTemplate></RepeatButton.Template></RepeatButton></Track.IncreaseRepeatButton>
            </Track>
            <Path x:Name='down' Grid.Row='2' Data='M 0 0 L 7 0 L 3.5 4 Z' Fill='#BBBBBB' Width='7' Height='4' HorizontalAlignment='Center' VerticalAlignment='Center' IsHitTestVisible='False' Opacity='0'/>
          </Grid>
        </Border>
      </ControlTemplate>
    </Setter.Value>
  </Setter>
</Style>");
        // A disabled bar, one with nothing to scroll, becomes fully transparent and ignores the
        // mouse, so it takes no space visually and cannot catch clicks.
        Trigger disabled = new Trigger { Property = UIElement.IsEnabledProperty, Value = false };
        disabled.Setters.Add(new Setter(UIElement.OpacityProperty, 0.0));
        disabled.Setters.Add(new Setter(UIElement.IsHitTestVisibleProperty, false));
        style.Triggers.Add(disabled);
        // Hover is handled in code instead of triggers, because it animates parts inside two
        // nested templates, the bar and its thumb.
        style.Setters.Add(new EventSetter(UIElement.MouseEnterEvent, new MouseEventHandler(OnScrollBarMouseEnter)));
        style.Setters.Add(new EventSetter(UIElement.MouseLeaveEvent, new MouseEventHandler(OnScrollBarMouseLeave)));
        return style;
    }

    private static void OnScrollBarMouseEnter(object sender, MouseEventArgs e)
    {
        SetScrollBarHover(sender as ScrollBar, true);
    }

    private static void OnScrollBarMouseLeave(object sender, MouseEventArgs e)
    {
        SetScrollBarHover(sender as ScrollBar, false);
    }

    /// <summary>
    /// Widens and brightens the thumb, fades in the rail and shows the arrow glyphs while the
    /// pointer is over the bar, then reverses this on leave. Every animation gives only a target
    /// value, so a quick enter and leave starts from the current animated value and never jumps.
    /// </summary>
    private static void SetScrollBarHover(ScrollBar bar, bool active)
    {
        if (bar == null || bar.Template == null) return;
        // FindName only works after the template has been applied. Forcing it here covers a
        // pointer that arrives before the first layout pass.
        bar.ApplyTemplate();
        Border rail = bar.Template.FindName("rail", bar) as Border;
        Track track = bar.Template.FindName("PART_Track", bar) as Track;
        if (rail == null || track == null || track.Thumb == null) return;
        // The thumb has its own template, so it must be applied separately before its "handle"
        // border can be found.
        track.Thumb.ApplyTemplate();
        Border handle = track.Thumb.Template.FindName("handle", track.Thumb) as Border;
        if (handle == null) return;
        TimeSpan duration = TimeSpan.FromMilliseconds(160);
        handle.BeginAnimation(FrameworkElement.WidthProperty, new DoubleAnimation(active ? 5 : 3, duration));
        AnimateBrush(handle, active ? "#BBBBBB" : "#999999", duration);
        // Both rail colours share one RGB value and differ only in alpha (00 against FF), so the
        // rail fades in and out instead of changing hue.
        AnimateBrush(rail, active ? "#FF292929" : "#00292929", duration);
        foreach (string name in new[] { "up", "down" })
        {
            Path arrow = bar.Template.FindName(name, bar) as Path;
            if (arrow != null) arrow.BeginAnimation(UIElement.OpacityProperty, new DoubleAnimation(active ? 1 : 0, duration));
        }
    }

    /// <summary>
    /// Animates a border's solid background towards the target colour. Backgrounds that come from
    /// parsed templates are frozen and cannot be animated, so the first call swaps in an unfrozen
    /// clone, and later calls reuse that clone. The border must already have a non-null
    /// SolidColorBrush background, otherwise the cast or IsFrozen fails.
    /// </summary>
    private static void AnimateBrush(Border border, string target, TimeSpan duration)
    {
        SolidColorBrush brush = (SolidColorBrush)border.Background;
        if (brush.IsFrozen) border.Background = brush = brush.CloneCurrentValue();
        brush.BeginAnimation(SolidColorBrush.ColorProperty, new ColorAnimation(Ui.C(target), duration));
    }

    /// <summary>
    /// Styles drop-down rows. Their template is a rounded border named "item", which the hover
    /// handler below recolours.
    /// </summary>
    private static Style BuildComboBoxItemStyle()
    {
        Style itemStyle = new Style(typeof(ComboBoxItem));
        itemStyle.Setters.Add(new Setter(Control.ForegroundProperty, Ui.B(Ui.Foreground)));
        itemStyle.Setters.Add(new Setter(Control.BackgroundProperty, Ui.B(Ui.Raised2)));
        itemStyle.Setters.Add(new Setter(Control.PaddingProperty, new Thickness(12, 9, 12, 9)));
        itemStyle.Setters.Add(new Setter(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Stretch));
        ControlTemplate itemTemplate = (ControlTemplate)XamlReader.Parse(@"<ControlTemplate xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' TargetType='ComboBoxItem'><Border Name='item' Background='#101216' CornerRadius='4' Padding='12,7'><ContentPresenter/></Border></ControlTemplate>");
        itemStyle.Setters.Add(new Setter(Control.TemplateProperty, itemTemplate));
        // Removes the dashed focus rectangle. The amber foreground trigger for keyboard focus
        // shows the focused row instead.
        itemStyle.Setters.Add(new Setter(FrameworkElement.FocusVisualStyleProperty, null));
        foreach (RoutedEvent routedEvent in new[] { UIElement.MouseEnterEvent, UIElement.MouseLeaveEvent })
        {
            // One lambda serves both enter and leave. It reads IsMouseOver when the event fires to
            // pick the hover or resting colour, so the order of the two events does not matter.
            itemStyle.Setters.Add(new EventSetter(routedEvent, new MouseEventHandler((sender, args) =>
            {
                ComboBoxItem item = (ComboBoxItem)sender;
                if (item.Template.FindName("item", item) is Border border)
                    AnimateBrush(border, item.IsMouseOver ? "#35363C" : "#101216", TimeSpan.FromMilliseconds(120));
            })));
        }
        Trigger hover = new Trigger { Property = UIElement.IsMouseOverProperty, Value = true };
        hover.Setters.Add(new Setter(Control.ForegroundProperty, Ui.B(Amber)));
        itemStyle.Triggers.Add(hover);
        Trigger keyboard = new Trigger { Property = UIElement.IsKeyboardFocusedProperty, Value = true };
        keyboard.Setters.Add(new Setter(Control.ForegroundProperty, Ui.B(Amber)));
        itemStyle.Triggers.Add(keyboard);
        return itemStyle;
    }

    /// <summary>
    /// Opens or closes the language drop-down with a chevron flip and a vertical grow or shrink of
    /// the menu. It relies on the PART_Popup and chevron parts built by BuildComboBoxStyle, and on
    /// the popup's child being the menu Border created there.
    /// </summary>
    private void AnimateLanguageMenu(bool open)
    {
        Popup popup = language.Template.FindName("PART_Popup", language) as Popup;
        Path chevron = language.Template.FindName("chevron", language) as Path;
        if (popup == null || chevron == null) return;
        Border menu = (Border)popup.Child;
        RotateTransform rotation = chevron.RenderTransform as RotateTransform;
        // Transforms are created on first use, and again whenever the existing one is frozen, so
        // BeginAnimation always gets an animatable object. The menu starts at ScaleY 0, which
        // means collapsed.
        if (rotation == null || rotation.IsFrozen) chevron.RenderTransform = rotation = new RotateTransform(0);
        ScaleTransform reveal = menu.RenderTransform as ScaleTransform;
        // RenderTransformOrigin is left at its default top-left, so the menu grows downward from
        // its top edge.
        if (reveal == null || reveal.IsFrozen) menu.RenderTransform = reveal = new ScaleTransform(1, 0);
        // When the system turns client-area animations off, the duration is zero and the menu
        // snaps to its final state.
        TimeSpan duration = TimeSpan.FromMilliseconds(SystemParameters.ClientAreaAnimation ? 170 : 0);
        // The popup's IsOpen has no binding in the template, so this code controls it. On open,
        // the popup is shown before the grow starts so the grow is visible.
        if (open) popup.IsOpen = true;
        // While closing, the menu ignores the mouse, so a click during the shrink cannot pick an
        // item.
        menu.IsHitTestVisible = open;
        QuadraticEase easing = new QuadraticEase { EasingMode = EasingMode.EaseInOut };
        rotation.BeginAnimation(RotateTransform.AngleProperty, new DoubleAnimation(open ? 180 : 0, duration) { EasingFunction = easing });
        // Despite its name, this animation drives the menu's ScaleY, not its opacity.
        DoubleAnimation opacity = new DoubleAnimation(open ? 1 : 0, duration) { EasingFunction = easing };
        // The popup closes only after the shrink finishes, and only if the drop-down has not been
        // reopened in the meantime. Without that check, a quick close then open would hide the
        // menu that was just reopened.
        if (!open) opacity.Completed += delegate { if (!language.IsDropDownOpen) popup.IsOpen = false; };
        reveal.BeginAnimation(ScaleTransform.ScaleYProperty, opacity);
    }

    /// <summary>
    /// Builds the combo box template in code as layered cells of one Grid. From bottom to top they
    /// are the rounded box showing the selected item, the chevron, a transparent full-size toggle
    /// that takes clicks, and the popup holding the items.
    /// </summary>
    private static Style BuildComboBoxStyle()
    {
        Style style = new Style(typeof(ComboBox));
        style.Setters.Add(new Setter(Control.ForegroundProperty, Ui.B(Ui.Foreground)));
        style.Setters.Add(new Setter(Control.BackgroundProperty, Ui.B(Ui.Raised2)));
        style.Setters.Add(new Setter(Control.BorderBrushProperty, Ui.B(Ui.Outline)));
        style.Setters.Add(new Setter(Control.FontFamilyProperty, Ui.BodyFont()));
        style.Setters.Add(new Setter(Control.FontSizeProperty, 13.0));
        ControlTemplate template = new ControlTemplate(typeof(ComboBox));
        FrameworkElementFactory grid = new FrameworkElementFactory(typeof(Grid));
        FrameworkElementFactory border = new FrameworkElementFactory(typeof(Border));
        border.SetValue(Border.BackgroundProperty, Ui.B(Ui.C("#101216")));
        border.SetValue(Border.BorderBrushProperty, Ui.B(Ui.Outline));
        border.SetValue(Border.BorderThicknessProperty, new Thickness(1));
        border.SetValue(Border.CornerRadiusProperty, new CornerRadius(6));
        FrameworkElementFactory content = new FrameworkElementFactory(typeof(ContentPresenter));
        content.SetBinding(ContentPresenter.ContentTemplateProperty, new Binding("ItemTemplate") { RelativeSource = RelativeSource.TemplatedParent });
        // Shows SelectionBoxItem through the combo box's ItemTemplate, so the closed box renders
        // the selection the same way as the list rows.
        content.SetValue(ContentPresenter.ContentProperty, new Binding("SelectionBoxItem") { RelativeSource = new RelativeSource(RelativeSourceMode.TemplatedParent) });
        // The 38-pixel right margin keeps text clear of the chevron, which is 8 wide and sits 13
        // pixels from the right edge.
        content.SetValue(FrameworkElement.MarginProperty, new Thickness(12, 0, 38, 0));
        content.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
        content.SetValue(TextElement.ForegroundProperty, Ui.B(Ui.Foreground));
        border.AppendChild(content);
        grid.AppendChild(border);
        // AnimateLanguageMenu looks up this element as "chevron". Centring its transform origin
        // lets it rotate in place.
        FrameworkElementFactory chevron = new FrameworkElementFactory(typeof(Path)); chevron.Name = "chevron";
        chevron.SetValue(UIElement.RenderTransformOriginProperty, new Point(0.5, 0.5));
        chevron.SetValue(Path.DataProperty, Geometry.Parse("M0,0 L4,4 L8,0"));
        chevron.SetValue(Shape.StrokeProperty, Brushes.White);
        chevron.SetValue(Shape.StrokeThicknessProperty, 1.4);
        chevron.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Right);
        chevron.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
        chevron.SetValue(FrameworkElement.MarginProperty, new Thickness(0, 0, 13, 0));
        grid.AppendChild(chevron);
        // The invisible toggle spans the whole control and is two-way bound to IsDropDownOpen, so
        // a click anywhere opens or closes the list. It is not focusable, so keyboard focus stays
        // on the combo box.
        FrameworkElementFactory toggle = new FrameworkElementFactory(typeof(ToggleButton));
        toggle.SetValue(ToggleButton.IsCheckedProperty, new Binding("IsDropDownOpen") { RelativeSource = new RelativeSource(RelativeSourceMode.TemplatedParent), Mode = BindingMode.TwoWay });
        toggle.SetValue(Control.BackgroundProperty, Brushes.Transparent);
        toggle.SetValue(Control.BorderThicknessProperty, new Thickness(0));
        toggle.SetValue(UIElement.FocusableProperty, false);
        ControlTemplate toggleTemplate = new ControlTemplate(typeof(ToggleButton));
        FrameworkElementFactory toggleBorder = new FrameworkElementFactory(typeof(Border)); toggleBorder.SetValue(Border.BackgroundProperty, Brushes.Transparent);
        toggleTemplate.VisualTree = toggleBorder; toggle.SetValue(Control.TemplateProperty, toggleTemplate);
        grid.AppendChild(toggle);
        // ComboBox looks for a popup named PART_Popup. Built-in popup animation is off because
        // AnimateLanguageMenu animates the menu itself.
        FrameworkElementFactory popup = new FrameworkElementFactory(typeof(Popup)); popup.Name = "PART_Popup";
        popup.SetValue(Popup.PlacementProperty, PlacementMode.Bottom);
        // AllowsTransparency lets the rounded corners and the 3-pixel top gap show the window
        // behind instead of a solid rectangle.
        popup.SetValue(Popup.AllowsTransparencyProperty, true);
        popup.SetValue(Popup.PopupAnimationProperty, PopupAnimation.None);
        FrameworkElementFactory menu = new FrameworkElementFactory(typeof(Border));
        menu.SetValue(Border.BackgroundProperty, Ui.B(Ui.C("#101216")));
        menu.SetValue(Border.BorderBrushProperty, Ui.B(Ui.Outline));
        menu.SetValue(Border.BorderThicknessProperty, new Thickness(1));
        menu.SetValue(Border.CornerRadiusProperty, new CornerRadius(6));
        // Binding the menu width to the combo box's ActualWidth makes the list exactly as wide as
        // the closed box.
        menu.SetValue(FrameworkElement.WidthProperty, new Binding("ActualWidth") { RelativeSource = new RelativeSource(RelativeSourceMode.TemplatedParent) });
        menu.SetValue(FrameworkElement.MarginProperty, new Thickness(0, 3, 0, 0));
        FrameworkElementFactory panel = new FrameworkElementFactory(typeof(ItemsPresenter));
        panel.SetValue(FrameworkElement.MarginProperty, new Thickness(3));
        menu.AppendChild(panel);
        popup.AppendChild(menu);
        grid.AppendChild(popup);
        template.VisualTree = grid;
        style.Setters.Add(new Setter(Control.TemplateProperty, template));
        return style;
    }

    /// <summary>
    /// Slider with a grey 8-pixel rail and an amber fill up to a 16-pixel round thumb. The fill's
    /// -8 right margin pushes it 8 pixels under the thumb, which is half the thumb width, so the
    /// fill reaches the thumb centre at every value.
    /// </summary>
    private static Style BuildSliderStyle()
    {
        return (Style)XamlReader.Parse(@"<Style xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' TargetType='{x:Type Slider}' xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml'><Setter Property='Template'><Setter.Value><ControlTemplate TargetType='{x:Type Slider}'><Grid Height='24' Background='Transparent'><Border Height='8' CornerRadius='4' Background='#898989' VerticalAlignment='Center'/><Track x:Name='PART_Track'><Track.DecreaseRepeatButton><RepeatButton Focusable='False'><RepeatButton.Template><ControlTemplate><Border Height='8' Background='#FFB319' CornerRadius='4,0,0,4' Margin='0,0,-8,0'/></ControlTemplate></RepeatButton.Template></RepeatButton></Track.DecreaseRepeatButton><Track.Thumb><Thumb Width='16' Height='16'><Thumb.Template><ControlTemplate TargetType='{x:Type Thumb}'><Ellipse Name='dot' Fill='#FFB319' Stroke='#805B19' StrokeThickness='2'/></ControlTemplate></Thumb.Template></Thumb></Track.Thumb></Track></Grid></ControlTemplate></Setter.Value></Setter></Style>");
    }

    /// <summary>
    /// Sets two DWM attributes on the native window, each passed as a 4-byte int.
    /// WindowInteropHelper returns a usable handle only once the native window exists, so this must
    /// run after that point.
    /// </summary>
    private void ApplyWindowFrame(object sender, EventArgs e)
    {
        IntPtr handle = new WindowInteropHelper(this).Handle;
        int borderColor = -2;
        int corners = 2;
        DwmSetWindowAttribute(handle, 34, ref borderColor, 4);
        DwmSetWindowAttribute(handle, 33, ref corners, 4);
    }

    /// <summary>
    /// Routed click handler that forwards to ShowPage with the "general" key.
    /// </summary>
    private void ShowGeneralPage(object sender, RoutedEventArgs e)
    {
        ShowPage("general");
    }

    /// <summary>
    /// Closing handler that keeps the user from losing edits. The view field must be set before it
    /// is attached.
    /// </summary>
    private sealed class ClosingGuard
    {
        public bool discardApproved;
        public YTMusicSettingsView view;
        public void OnClosing(object sender, System.ComponentModel.CancelEventArgs args)
        {
            // Once one close has been allowed, later Closing events pass without asking again.
            if (discardApproved) return;
            // A close during a save is always refused.
            if (view.saving) { args.Cancel = true; return; }
            // Asks only when the window is visible and the current fingerprint differs from the
            // last saved one. Any answer other than Yes cancels, so closing the dialog counts as
            // keep editing.
            if (view.IsVisible && view.SettingsFingerprint() != view.savedFields) args.Cancel = BrandedConfirmDialog.Ask(
                view, view.T("Unsaved Changes", "Cambios sin Guardar"), view.T("Leave without saving your changes?", "¿Salir sin guardar los cambios?"),
                view.T("Discard and exit", "Descartar y salir"), view.T("Keep editing", "Seguir editando"), true, null, null, true) != BrandedDialogResult.Yes;
            // A close allowed for any reason, including no changes, sets the flag. Choosing keep
            // editing leaves it false, so the next close asks again.
            discardApproved = !args.Cancel;
        }
    }

    /// <summary>
    /// Middle-button auto scroll for a ScrollViewer. While active, the stopwatch is running and a
    /// per-frame handler scrolls at a speed set by how far the pointer is from where the button
    /// went down. Holding and dragging stops on release, while a still click latches scrolling on
    /// until the next mouse press. The handlers call the stop and frame delegates, so those fields
    /// must be set before any event arrives.
    /// </summary>
    private sealed class MiddleClickScroll
    {
        public Stopwatch elapsed;
        public double origin;
        public ScrollViewer viewer;
        public bool latched;
        public EventHandler frame;
        public bool dragged;
        public Action stop;
        public Cursor previousCursor;
        /// <summary>
        /// IsRunning is the active flag, so repeated calls do nothing. The stopwatch is reset
        /// before capture is released because the release raises LostMouseCapture, and that
        /// re-enters stop, which must then return at once.
        /// </summary>
        public void Stop()
        {
            if (!elapsed.IsRunning) return;
            CompositionTarget.Rendering -= frame; elapsed.Reset(); viewer.Cursor = previousCursor;
            if (viewer.IsMouseCaptured) viewer.ReleaseMouseCapture();
        }
        /// <summary>
        /// Runs once per rendered frame while scrolling. It stops when the viewer is hidden or its
        /// window is inactive or missing, so the Rendering hook cannot outlive the view.
        /// </summary>
        public void OnFrame(object sender, EventArgs e)
        {
            Window window = Window.GetWindow(viewer);
            if (!viewer.IsVisible || window == null || !window.IsActive) { stop(); return; }
            double delta = Mouse.GetPosition(viewer).Y - origin;
            // A 4-pixel dead zone around the origin keeps scrolling still when the pointer has not
            // moved.
            double distance = Math.Max(0, Math.Abs(delta) - 4);
            if (distance > 0 && !latched) dragged = true;
            // Speed in pixels per second grows faster than linearly with distance. At distance 10
            // it is 10 × 4.95 = 49.5. At distance 50 it is 50 × 8.75 + 15² × 0.24 = 437.5 + 54 =
            // 491.5. It is capped at 18000.
            double speed = Math.Min(18000, distance * (4 + distance * 0.095) + Math.Pow(Math.Max(0, distance - 35), 2) * 0.24);
            // Time since the last frame is capped at 0.05 s, so a stalled frame moves the view at
            // most one twentieth of the current speed.
            double seconds = Math.Min(0.05, elapsed.Elapsed.TotalSeconds);
            elapsed.Restart();
            // The sign of delta sets direction: a pointer below the origin scrolls down, and above
            // it scrolls up.
            if (speed > 0) viewer.ScrollToVerticalOffset(viewer.VerticalOffset + Math.Sign(delta) * speed * seconds);
        }
        public void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Any press while scrolling ends it and is swallowed. This is how a latched scroll is
            // turned off.
            if (elapsed.IsRunning) { stop(); e.Handled = true; return; }
            // Starts only for the middle button, only when there is something to scroll, and only
            // if mouse capture succeeds, so the move and up events keep arriving.
            if (e.ChangedButton != MouseButton.Middle || viewer.ScrollableHeight <= 0 || !viewer.CaptureMouse()) return;
            origin = e.GetPosition(viewer).Y; latched = dragged = false; previousCursor = viewer.Cursor; viewer.Cursor = Cursors.ScrollNS;
            elapsed.Start(); CompositionTarget.Rendering += frame; e.Handled = true;
        }
        public void OnMouseMove(object sender, MouseEventArgs e)
        {
            // Moving past the dead zone before latching marks the gesture as a drag.
            if (elapsed.IsRunning && !latched && Math.Abs(e.GetPosition(viewer).Y - origin) > 4) dragged = true;
        }
        public void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton != MouseButton.Middle || !elapsed.IsRunning) return;
            // A drag, or a release away from the origin, stops at release. A release within 4
            // pixels of the origin latches, so scrolling continues until the next press.
            if (dragged || Math.Abs(e.GetPosition(viewer).Y - origin) > 4) stop(); else latched = true;
            e.Handled = true;
        }
        public void OnLostMouseCapture(object sender, MouseEventArgs e)
        {
            // Stops when another element takes capture, but not on capture events while the viewer
            // still holds it.
            if (!viewer.IsMouseCaptured) stop();
        }
        public void OnUnloaded(object sender, RoutedEventArgs e)
        {
            stop();
        }
    }
}
}
