/*
 * Lays out lists of Donatore or Donazione items as printable sheets, each sheet a XAML Grid, and
 * hands them to the Windows print system. OnNavigatedTo reads the navigation parameter and calls
 * Stampa, which refills the static _elementsToPrint list with a donor table, a donation table with
 * a total, a three-column label sheet or landscape slips. StampaPage_Loaded stacks those same
 * Grids into a preview panel. The app bar button then attaches PrintDocument handlers whose
 * Paginate, GetPreviewPage and AddPages callbacks all read that list. The list, the orientation
 * flag and the preview guard are static, so every instance of the page shares them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Windows.UI.ViewManagement;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Navigation;
using Windows.Graphics.Printing;
using Windows.Graphics.Printing.OptionDetails;
using Windows.UI.Xaml.Printing;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.Foundation;
using Windows.UI.Xaml.Media.Imaging;
using Windows.UI.Xaml.Shapes;
using CalleRex.Core.Services;
using CalleRex.Core.Models;



namespace CalleRex.Views
{
    /// <summary>
    /// Questa pagina consente di gestire la stampa di informazioni relative ai donatori e ai donativi
    /// Può ricevere in ingresso:
    /// - una lista di donatori, stampata come elenco
    /// - una lista di donazioni, stampata come elenco con il totale
    /// - un tipo ("bollettini" o "etichette") insieme a una lista di donatori
    /// </summary>
    public sealed partial class StampaPage : Page
    {
        /// <summary>
        /// PrintManager of the current view, stored so that Unloaded can detach the
        /// PrintTaskRequested handler attached in RegisterForPrinting; it stays null until the
        /// print button has been used once.
        /// </summary>
        static PrintManager printMan = null;
        /// <summary>
        /// Replaced on every RegisterForPrinting call. The Paginate, GetPreviewPage and AddPages
        /// handlers call back through this field, so it must be the instance whose DocumentSource
        /// is held in printSource.
        /// </summary>
        static PrintDocument printDocument = null;
        /// <summary>
        /// Document source given to the print system inside the source-requested callback of the
        /// print task.
        /// </summary>
        static IPrintDocumentSource printSource = null;
        /// <summary>
        /// Set in PrintMan_PrintTaskRequested; the source-requested lambda and PrintTask_Previewing
        /// read the task through this field rather than through a parameter.
        /// </summary>
        static PrintTask printTask = null;
        /// <summary>
        /// One Grid per physical sheet, in print order, so print page number n maps to index n - 1.
        /// The preview panel and the print document use the same objects, and
        /// ValidatePageRangeOption locks on this list. Stampa clears it before building.
        /// </summary>
        static List<UIElement> _elementsToPrint = new List<UIElement>();
        static List<int> _indexsToPrint = new List<int>();
        /// <summary>
        /// Stampa sets this to true only for slips. StampaPage_Loaded reads it to size the preview
        /// panel, and the print task reads it to request landscape orientation.
        /// </summary>
        static bool landscape = false;
        /// <summary>
        /// Number of copies preset in PrintTask_Previewing; it starts at 1, and
        /// PrintTask_Previewing applies only values above 1.
        /// </summary>
        static uint _numcopie = 1;
        /// <summary>
        /// Zero-based index of the page most recently requested by the print preview.
        /// </summary>
        static int last_preview = 0;
        /// <summary>
        /// Guard for the preview build: once StampaPage_Loaded has filled the panel it returns
        /// early, and Stampa resets the flag to false so the next build uses the new sheets.
        /// </summary>
        static bool primavolta;
        /// <summary>
        /// Set by the label and slip layouts after CreaNextId; on unload it makes the page call
        /// UndoNextId with undo_first, the NumCode of the item CreaNextId returned.
        /// </summary>
        bool undo = false;
        int undo_first;
        /// <summary>
        /// Column of sheets shown as the Content of anteprima; it is rebuilt each time the preview
        /// is built.
        /// </summary>
        StackPanel pagine;

        /// <summary>
        /// The Loaded handler builds the preview from the sheets that Stampa made, and the Unloaded
        /// handler detaches the print handler and calls UndoNextId when needed.
        /// </summary>
        public StampaPage()
        {
            this.InitializeComponent();
            this.Loaded += StampaPage_Loaded;
            this.Unloaded += StampaPage_Unloaded;
        }

        /// <summary>
        /// Picks the layout from the parameter type. A List&lt;Donatore&gt; gives a donor table and
        /// a List&lt;Donazione&gt; a donation table. An object[] whose element 0 is "bollettini" or
        /// "etichette" and whose element 1 is a List&lt;Donatore&gt; gives slips or labels. The
        /// method is async void, so navigation continues at the first await inside Stampa. The date
        /// string passed as subtitle is today's date in long format.
        /// </summary>
        protected override async void OnNavigatedTo(NavigationEventArgs e)
        {
            // ToList<Item>() copies the donors into a new List<Item>, which relies on Donatore
            // being an Item; a parameter of any other type yields null and skips this call.
            var donatori = e.Parameter as List<Donatore>;
            if (donatori != null)
                await Stampa(donatori.ToList<Item>(),"Stampa Elenco Donatori", System.DateTime.Now.ToLongDateString());
            var donazioni = e.Parameter as List<Donazione>;
            if (donazioni != null)
                await Stampa(donazioni.ToList<Item>(), "Stampa Elenco Donazioni", System.DateTime.Now.ToLongDateString());
            // The array form carries a layout keyword in element 0 and the donors in element 1.
            object[] par = e.Parameter as object[];
            if(par != null)
            {
                List<Donatore> list2 = par[1] as List<Donatore>;
                if (list2 != null)
                {
                    // The keyword must match exactly in lower case. Stampa then selects the label
                    // or slip layout by comparing the title, so the capitalised titles
                    // "Bollettini" and "Etichette" passed here must stay exactly as written.
                    string tipo = par[0] as string;
                    if (tipo == "bollettini")
                        await Stampa(list2.ToList<Item>(), "Bollettini", System.DateTime.Now.ToLongDateString());
                    else if (tipo == "etichette")
                        await Stampa(list2.ToList<Item>(), "Etichette", System.DateTime.Now.ToLongDateString());
                }
            }
           // Runs only after any Stampa call above has completed, since each call is awaited.
           base.OnNavigatedTo(e);

        }

        private async void StampaPage_Unloaded(object sender, RoutedEventArgs e)
        {
            // Leaving the page releases the print handler; the print button registers it again.
            if (printMan != null)
                printMan.PrintTaskRequested -= PrintMan_PrintTaskRequested;
            // Only the label and slip layouts set undo, after CreaNextId has returned the first
            // number used for this print.
            if(undo)
            {
                await App.Manager.UndoNextId(undo_first);
            }

        }

        /// <summary>
        /// Builds the on-screen preview: every sheet in _elementsToPrint is stacked in a StackPanel
        /// with its width fixed to one page width, with a gray separator between sheets. It runs
        /// once per Stampa call because of the primavolta guard, and Stampa calls it again directly
        /// when its sheets arrive after the page has loaded.
        /// </summary>
        private void StampaPage_Loaded(object sender, RoutedEventArgs e)
        {

            if (primavolta)
                return;

            primavolta = true;
            // A4 in DIPs at 96 per inch: 8.3 * 96 = 796.8 wide and 11.7 * 96 = 1123.2 tall; the
            // landscape case swaps the two values.
            Size spagina = new Size(8.3 * 96, 11.7 * 96);

            pagine = new StackPanel();
            ScaleTransform sc = new ScaleTransform();
            sc.ScaleX = 3.0d;
            sc.ScaleY = 3.0d;
            
            // The panel width is pinned to exactly one page width, both minimum and maximum, so
            // every sheet is laid out at paper width.
            if(landscape)
            {
                pagine.MaxWidth = 11.7 * 96;
                pagine.MinWidth = 11.7 * 96;
                spagina = new Size(11.7 * 96, 8.3 * 96);
            }
            else
            {
                pagine.MaxWidth = 8.3 * 96;
                pagine.MinWidth = 8.3 * 96;
            }
            pagine.HorizontalAlignment = Windows.UI.Xaml.HorizontalAlignment.Center;
            // The 4-DIP gray border frames the stack, and the same gray brush colours the
            // separators added below.
            pagine.BorderThickness = new Thickness(4, 4, 4, 4);
            pagine.BorderBrush = new SolidColorBrush(Windows.UI.Colors.Gray);
            pagine.Background = new SolidColorBrush(Windows.UI.Colors.White);
            SolidColorBrush bordoobbligatorio = new SolidColorBrush(Windows.UI.Colors.LightGray);

            // Every element must be a Grid, because the cast result is used at once; Stampa only
            // ever adds Grids.
            for (int i = 0; i < _elementsToPrint.Count; i++)
            {
                Grid p = _elementsToPrint[i] as Grid;
                // A white background and a minimum of one page height and width make a short sheet
                // still show as a full sheet of paper.
                p.Background = pagine.Background;
                p.MinHeight = spagina.Height;
                p.MinWidth = spagina.Width;
                // The very Grid objects given to the print document are placed here, so the
                // preview shows the same layout that prints.
                pagine.Children.Add(_elementsToPrint[i]);
                // Separators go only between sheets: 3 sheets give 5 children, the sheets at
                // positions 0, 2 and 4 and the separators at 1 and 3.
                if(i < _elementsToPrint.Count - 1)
                {
                    pagine.Children.Add(new Border() { MinHeight = 8, Background = pagine.BorderBrush });
                }
            }
            // Replaces whatever anteprima showed before, so a rebuild after Stampa drops the old
            // preview.
            anteprima.Content = pagine;
        }
        /// <summary>
        /// Does nothing while no sheets exist. Otherwise it reports an exception on the "Error"
        /// channel if the platform cannot print, or registers the print handlers and opens the
        /// system print dialog.
        /// </summary>
        private async void AppBarButton_Click(object sender, RoutedEventArgs e)
        {
            if (_elementsToPrint != null && _elementsToPrint.Count > 0)
            {
                if (!Windows.Graphics.Printing.PrintManager.IsSupported())
                {
                    MessagingCenter.Send(new Exception("Err"), "Error");
                }
                else
                {
                    // Must run before ShowPrintUIAsync, since the dialog raises PrintTaskRequested
                    // on the current view's PrintManager and the handler has to be attached by
                    // then.
                    RegisterForPrinting();
                    await PrintManager.ShowPrintUIAsync();
                }
            }
        }

        #region LivePrint
        /// <summary>
        /// Creates a fresh PrintDocument, wires its three callbacks to the shared sheet list and
        /// attaches the task-requested handler. Any exception is reported through MessagingCenter
        /// rather than thrown to the click handler.
        /// </summary>
        public void RegisterForPrinting()
        {
            try
            {
                printDocument = new PrintDocument();

                // The source is taken before the handlers are attached and is only handed over
                // later, when the print task asks for it.
                printSource = printDocument.DocumentSource;
                printDocument.Paginate += PrintDocument_Paginate;
                printDocument.GetPreviewPage += PrintDocument_GetPreviewPage;
                printDocument.AddPages += PrintDocument_AddPages;
                printMan = PrintManager.GetForCurrentView();
                // Removing before adding keeps exactly one subscription when the button is pressed
                // repeatedly, so one dialog creates one print task.
                printMan.PrintTaskRequested -= PrintMan_PrintTaskRequested;
                printMan.PrintTaskRequested += PrintMan_PrintTaskRequested;
            }
            catch (Exception ex) { MessagingCenter.Send(ex, "Error"); }
        }

        /// <summary>
        /// Creates the print task; the lambda runs later, when the print system asks for the
        /// document source. Inside it the task gets its orientation, page-range choices and visible
        /// options, and then receives printSource. The Previewing handler is attached right after
        /// the task is created.
        /// </summary>
        private void PrintMan_PrintTaskRequested(PrintManager sender, PrintTaskRequestedEventArgs e)
        {
            printTask = e.Request.CreatePrintTask("MelleZo Printing Job", (PrintTaskSourceRequestedArgs sourceRequested) =>
            {
                // Only landscape is set explicitly; portrait sheets leave the default orientation
                // of the task.
                if (landscape)
                    printTask.Options.Orientation = PrintOrientation.Landscape;
                // Lets the user choose the current page, all pages or a custom set; custom sets
                // are read back in PrintDocument_AddPages.
                printTask.Options.PageRangeOptions.AllowCurrentPage = true;
                printTask.Options.PageRangeOptions.AllowAllPages = true;
                printTask.Options.PageRangeOptions.AllowCustomSetOfPages = true;
                PrintTaskOptionDetails printDetailedOptions = PrintTaskOptionDetails.GetFromPrintTaskOptions(printTask.Options);
                IList<string> displayedOptions = printDetailedOptions.DisplayedOptions;

                // Clearing first leaves only these four options in the dialog: copies,
                // orientation, colour mode and custom page ranges.
                displayedOptions.Clear();
                displayedOptions.Add(StandardPrintTaskOptions.Copies);
                displayedOptions.Add(StandardPrintTaskOptions.Orientation);
                displayedOptions.Add(StandardPrintTaskOptions.ColorMode);
                displayedOptions.Add(StandardPrintTaskOptions.CustomPageRanges);
                // Lets the custom-range text be checked against the page count while the user
                // types it.
                printDetailedOptions.OptionChanged += printDetailedOptions_OptionChanged;

                try
                {
                    sourceRequested.SetSource(printSource);
                }
                catch (Exception ex) { MessagingCenter.Send(ex, "Error"); }
            });
            printTask.Previewing += PrintTask_Previewing;
        }

        /// <summary>
        /// Reacts only to the custom page-range option; every other option change, and an empty
        /// option id, is ignored.
        /// </summary>
        private async void printDetailedOptions_OptionChanged(PrintTaskOptionDetails sender, PrintTaskOptionChangedEventArgs args)
        {
            string optionId = args.OptionId as string;
            if (string.IsNullOrEmpty(optionId))
                return;

            if (optionId == StandardPrintTaskOptions.CustomPageRanges)
            {
                PrintPageRangeOptionDetails pageRangeOption = (PrintPageRangeOptionDetails)sender.Options[optionId];

                ValidatePageRangeOption(pageRangeOption);
            }
        }

        /// <summary>
        /// Checks the ranges typed by the user against the number of sheets and sets the dialog
        /// message: an error when no range touches an existing page, a warning when at least one
        /// does but some range runs past the end. For example, with 3 sheets the range 2-5 gives a
        /// warning, and 5-6 alone gives an error.
        /// </summary>
        private void ValidatePageRangeOption(PrintPageRangeOptionDetails pageRangeOption)
        {
            // Takes an immutable snapshot of the ranges, so the checks below iterate a fixed copy
            // of the option value.
            IList<PrintPageRange> customPageRanges = System.Collections.Immutable.ImmutableList.ToImmutableList((IList<PrintPageRange>)pageRangeOption.Value);
            // Both texts are cleared first, so correcting the ranges removes an earlier message;
            // an empty range list keeps them cleared.
            pageRangeOption.WarningText = "";
            pageRangeOption.ErrorText = "";

            if (customPageRanges.Count > 0)
            {
                lock (_elementsToPrint)
                {
                    bool match = false;
                    foreach (PrintPageRange pageRange in customPageRanges)
                    {
                        // A range counts as matching when either of its ends lies within the page
                        // count.
                        if (pageRange.FirstPageNumber <= _elementsToPrint.Count
                            || pageRange.LastPageNumber <= _elementsToPrint.Count)
                        {
                            match = true;
                            break;
                        }
                    }
                    if (match)
                    {
                        foreach (PrintPageRange pageRange in customPageRanges)
                        {
                            // The warning is set at the first range that reaches beyond the last
                            // sheet, and the loop stops there.
                            if (pageRange.FirstPageNumber > _elementsToPrint.Count
                               || pageRange.LastPageNumber > _elementsToPrint.Count)
                            {
                                pageRangeOption.WarningText = "One of the ranges contains pages that are not present in the document";
                                break;
                            }
                        }
                    }
                    if (!match)
                    {

                        pageRangeOption.ErrorText = "Those pages are not present in the document";

                    };
                }
            }
        }

        /// <summary>
        /// Presets the copy count in the dialog only when more than one copy is wanted; any
        /// exception from the option setter is ignored so preview can still go on.
        /// </summary>
        private void PrintTask_Previewing(PrintTask sender, object args)
        {
            if (_numcopie > 1)
                try
                {
                    printTask.Options.NumberOfCopies = _numcopie;
                }
                catch (Exception) { }

        }
        /// <summary>
        /// Sends the sheets to the printer. With no custom ranges every sheet is added in order;
        /// otherwise each range is walked from its first to its last page, skipping numbers beyond
        /// the sheet count. With 4 sheets, the range 3-6 adds sheets 3 and 4, and the range 5-7
        /// adds nothing.
        /// </summary>
        private void PrintDocument_AddPages(object sender, AddPagesEventArgs e)
        {
            IList<PrintPageRange> pageRange = e.PrintTaskOptions.CustomPageRanges;
            if (pageRange.Count == 0)
            {
                foreach (UIElement p in _elementsToPrint)
                {
                    printDocument.AddPage(p);
                }
            }
            else
            {
                // Ranges are handled in the order given and are not merged, so a page named by two
                // ranges is added once for each range.
                foreach (PrintPageRange ppr in pageRange)
                {
                    if (ppr.FirstPageNumber <= _elementsToPrint.Count)
                    {
                        for (int i = ppr.FirstPageNumber; i <= ppr.LastPageNumber; i++)
                        {
                            if (i <= _elementsToPrint.Count)
                            {
                                // Page numbers from the dialog are 1-based while the list is
                                // 0-based.
                                printDocument.AddPage(_elementsToPrint[i - 1]);
                            }
                        }
                    }

                }
            }
            // Tells the print system the page set is complete; it must follow the last AddPage
            // call.
            printDocument.AddPagesComplete();
        }

        /// <summary>
        /// Returns the sheet for a preview page number, which is 1-based; an out-of-range number
        /// ends in the catch and is reported through MessagingCenter.
        /// </summary>
        private void PrintDocument_GetPreviewPage(object sender, GetPreviewPageEventArgs e)
        {
            try
            {
                last_preview = e.PageNumber - 1;
                UIElement p = _elementsToPrint[e.PageNumber - 1];
                printDocument.SetPreviewPage(e.PageNumber, p);
            }
            catch(Exception ex)
            {
                MessagingCenter.Send(ex, "Error");
            }
        }

        /// <summary>
        /// The preview page count is final and equal to the number of sheets, so the preview asks
        /// only for page numbers 1 through Count.
        /// </summary>
        private void PrintDocument_Paginate(object sender, PaginateEventArgs e)
        {
            try
            {
                printDocument.SetPreviewPageCount(_elementsToPrint.Count, PreviewPageCountType.Final);
            }
            catch (Exception ex) { MessagingCenter.Send(ex, "Error"); }
        }
        #endregion LivePrint
        /// <summary>
        /// Rebuilds _elementsToPrint for the given items and picks the layout from titolo and the
        /// runtime type of the first item. An empty list, or items of any other type, leaves no
        /// pages. Errors are reported through MessagingCenter, and the method always returns true.
        /// </summary>
        public async Task<bool> Stampa(List<Item> list, string titolo, string sottotitolo)
        {
            // Each call starts portrait; only the slip layout switches to landscape. Clearing
            // primavolta allows the preview to be built again from the new sheets.
            landscape = false;
            primavolta = false;
            // Dark gray draws table lines, light gray fills the header and every second row, and
            // white fills the other rows.
            SolidColorBrush colorebold = new SolidColorBrush(Windows.UI.Colors.DarkGray);
            SolidColorBrush sfondo = new SolidColorBrush(Windows.UI.Color.FromArgb(255, 240, 240, 240));
            SolidColorBrush sfondobase = new SolidColorBrush(Windows.UI.Colors.White);
            try
            {
                _elementsToPrint.Clear();
                // Page grid of the first sheet: one star column, with rows added as the title, the
                // subtitle and the table are placed.
                Grid gridpag = new Grid();
                gridpag.Padding = new Thickness(30, 30, 30, 40);
                gridpag.RowSpacing = 8;
                gridpag.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                int row = 0;
                gridpag.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
                // Title and subtitle each take a row only when non-empty; row always points at the
                // next free row.
                if (!string.IsNullOrEmpty(titolo))
                {
                    gridpag.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
                    TextBlock titolotext = new TextBlock();
                    titolotext.Text = titolo;
                    titolotext.FontSize = 16;
                    titolotext.FontWeight = Windows.UI.Text.FontWeights.Bold;
                    gridpag.Children.Add(titolotext);
                    Grid.SetColumn(titolotext, 0);
                    Grid.SetRow(titolotext, row++);
                    titolotext = null;
                }
                if (!string.IsNullOrEmpty(sottotitolo))
                {
                    gridpag.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
                    TextBlock sottotitolotext = new TextBlock();
                    sottotitolotext.Text = sottotitolo;
                    sottotitolotext.FontSize = 12;
                    gridpag.Children.Add(sottotitolotext);
                    Grid.SetColumn(sottotitolotext, 0);
                    Grid.SetRow(sottotitolotext, row++);
                    sottotitolotext = null;
                }

                // Layout area in DIPs used to measure content: 760 wide by 1056 tall. The table
                // may grow to availableHeight, the page height minus the measured heading minus
                // 10; for a heading of 70 that gives 1056 - 70 - 10 = 976.
                var pageSize = new Size(760, 1056);
                gridpag.Measure(pageSize);
                double availableHeight = pageSize.Height - gridpag.DesiredSize.Height - 10;
                // Grid that holds the table: header in row 0, data rows from row 1, then the
                // footer line. The slip layout replaces it with one grid per sheet.
                Grid gridLotti = new Grid();
                gridLotti.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
                bool alternato = false;
                // Labels need the exact title "Etichette", at least one item, and a first item
                // whose runtime type is exactly Donatore; a subclass does not match.
                if(titolo=="Etichette" && list.Count > 0 && typeof(Donatore)==list[0].GetType())
                {
                    // Asks App.Manager for list.Count numbers and keeps the first one, NumCode, in
                    // undo_first so that Unloaded can hand it to UndoNextId. The label text itself
                    // does not print these numbers.
                    Item start = await App.Manager.CreaNextId(list.Count);
                    // Clears the list again, since the await above can let another page action run
                    // in between.
                    _elementsToPrint.Clear();
                    pageSize = new Size(760, 1056);
                    StampaPage.landscape = false;
                    undo = true;
                    undo_first = start.NumCode;
                    gridpag = new Grid();
                    // Label sheet: fixed padding and 40-DIP gaps, three star columns and seven
                    // star rows, so one sheet holds 21 labels of equal size.
                    gridpag.Padding = new Thickness(50, 90, 40, 90);
                    gridpag.RowSpacing = 40;
                    gridpag.ColumnSpacing = 40;
                    gridpag.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                    gridpag.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                    gridpag.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                    // Column and row are counted from 1; the grid position uses them minus 1.
                    int col = 1;
                    int riga = 1;
                    gridpag.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
                    gridpag.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
                    gridpag.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
                    gridpag.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
                    gridpag.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
                    gridpag.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
                    gridpag.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
                    // Each item is cast to Donatore; an item of another type throws, which is
                    // caught below and reported, leaving the sheets built so far.
                    foreach (Donatore donatore in list)
                    {
                        // After the third column the label moves to the start of the next row.
                        // With row 8 the sheet is full: it is stored and a new one begins at
                        // column 1, row 1. The 22nd donor is the first label on sheet 2.
                        if (col == 4)
                        {
                            col = 1;
                            riga++;
                        }
                        if (riga == 8)
                        {
                            _elementsToPrint.Add(gridpag);
                            gridpag = new Grid();
                            gridpag.Padding = new Thickness(50, 90, 40, 90);
                            gridpag.RowSpacing = 40;
                            // Later sheets use a column gap of 50 where the first sheet uses 40;
                            // the rows stay at seven star rows.
                            gridpag.ColumnSpacing = 50;
                            gridpag.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                            gridpag.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                            gridpag.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                            gridpag.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
                            gridpag.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
                            gridpag.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
                            gridpag.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
                            gridpag.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
                            gridpag.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
                            gridpag.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
                            col = 1;
                            riga = 1;
                        }

                        TextBlock t1 = new TextBlock();
                        t1.FontSize = 14;
                        // Three lines separated by carriage returns: name, address, then postal
                        // code and city.
                        t1.Text = string.Format("{0}\r{1}\r{2} {3}", donatore.Nominativo, donatore.Indirizzo, donatore.CAP, donatore.Citta);
                        t1.HorizontalTextAlignment = TextAlignment.Center;
                        t1.TextWrapping = TextWrapping.Wrap;
                        

                        gridpag.Children.Add(t1);
                        Grid.SetColumn(t1, col - 1);
                        Grid.SetRow(t1, riga - 1);
                        col++;
                    }
                    // The last sheet is stored even when only partly filled; a list of 21 donors
                    // fills exactly one sheet.
                    _elementsToPrint.Add(gridpag);
                    gridpag = null;
                }
                else if(titolo=="Bollettini" && list.Count > 0 && typeof(Donatore)==list[0].GetType())
                {
                    // Same numbering step as for labels: list.Count numbers are requested and the
                    // first is kept for UndoNextId. Slip i gets start.NumCode + i.
                    Item start = await App.Manager.CreaNextId(list.Count);
                    _elementsToPrint.Clear();
                    pageSize = new Size(1056, 760);
                    StampaPage.landscape = true;
                    undo = true;
                    undo_first = start.NumCode;
                    int totali = list.Count;
                    int medio = 0;
                    // medio is the number of sheets, half the donors rounded up: 6 donors give 3
                    // and 5 donors give 3.
                    if (totali % 2 == 0)
                    {
                        medio = totali / 2;
                    }
                    else
                    {
                        medio = totali / 2 + 1;
                    }
                    // Sheet i pairs donor i with donor i + medio. With 5 donors the sheets hold
                    // (0,3), (1,4) and (2, nothing), so the first halves run through the first
                    // part of the list and the second halves through the rest.
                    for (int i = 0; i < medio; i++)
                    {
                        gridpag = new Grid();
                        gridpag.Padding = new Thickness(30, 30, 30, 40);
                        gridpag.RowSpacing = 8;
                        gridpag.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                        gridLotti = new Grid();
                        // When the count is odd the last sheet has no partner, so null is passed
                        // and only the first slip is drawn.
                        if(i + medio < totali)
                            AddBollettino((Donatore)list[i], start.NumCode + i, (Donatore)list[i + medio], start.NumCode + i + medio, gridLotti);
                        else
                            AddBollettino((Donatore)list[i], start.NumCode + i, null, 0, gridLotti);
                        // A star row lets the slip grid take the whole height of the sheet.
                        gridpag.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
                        gridpag.Children.Add(gridLotti);
                        Grid.SetColumn(gridLotti, 0);
                        _elementsToPrint.Add(gridpag);
                    }
                }
                else if (list.Count > 0 && typeof(Donatore) == list[0].GetType())
                {
                    AddHeaderDonatori(gridLotti, colorebold, sfondo);
                    // Data rows start at 1 because row 0 holds the column headings.
                    int rowdetails = 1;
                    foreach (Donatore donatore in list)
                    {
                        // Measured before the current donor is added, so the check looks at the
                        // rows already placed; the donor that triggers the break becomes the first
                        // row of the next sheet.
                        gridLotti.Measure(pageSize);
                        if (gridLotti.DesiredSize.Height > availableHeight)
                        {
                            // Closes the table with its bottom line at the row after the last
                            // donor.
                            AddFooter(gridLotti, rowdetails, colorebold);

                            gridpag.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
                            gridpag.Children.Add(gridLotti);
                            Grid.SetColumn(gridLotti, 0);
                            Grid.SetRow(gridLotti, row++);
                            gridpag.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });

                            TextBlock tcont = new TextBlock();
                            tcont.Text = "continua nella pagina successiva ...";
                            tcont.FontSize = 9;
                            tcont.TextAlignment = TextAlignment.Right;
                            tcont.Foreground = new SolidColorBrush(Windows.UI.Colors.Red);
                            gridpag.Children.Add(tcont);
                            Grid.SetColumn(tcont, 0);
                            Grid.SetRow(tcont, row++);

                            gridpag.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
                            TextBlock tpag = new TextBlock();
                            // The number is Count + 1 because this sheet is not yet in the list;
                            // the first sheet shows "Pag. 1".
                            tpag.Text = $"Pag. {_elementsToPrint.Count + 1}";
                            tpag.FontSize = 10;
                            tpag.TextAlignment = TextAlignment.Right;
                            tpag.VerticalAlignment = VerticalAlignment.Bottom;

                            gridpag.Children.Add(tpag);
                            Grid.SetColumn(tpag, 0);
                            Grid.SetRow(tpag, row);

                            _elementsToPrint.Add(gridpag);
                            // The new sheet repeats the title and subtitle, and availableHeight is
                            // recomputed from its own measured heading.
                            gridpag = new Grid();
                            gridpag.Padding = new Thickness(30, 30, 30, 40);
                            gridpag.RowSpacing = 8;
                            gridpag.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                            row = 0;
                            if (!string.IsNullOrEmpty(titolo))
                            {
                                gridpag.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });

                                TextBlock titolotext = new TextBlock();
                                titolotext.Text = titolo;
                                titolotext.FontSize = 16;
                                titolotext.FontWeight = Windows.UI.Text.FontWeights.Bold;
                                gridpag.Children.Add(titolotext);
                                Grid.SetColumn(titolotext, 0);
                                Grid.SetRow(titolotext, row++);
                                titolotext = null;
                            }
                            if (!string.IsNullOrEmpty(sottotitolo))
                            {
                                gridpag.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
                                TextBlock sottotitolotext = new TextBlock();
                                sottotitolotext.Text = sottotitolo;
                                sottotitolotext.FontSize = 12;
                                gridpag.Children.Add(sottotitolotext);
                                Grid.SetColumn(sottotitolotext, 0);
                                Grid.SetRow(sottotitolotext, row++);
                                sottotitolotext = null;
                            }
                            gridpag.Measure(pageSize);
                            availableHeight = pageSize.Height - gridpag.DesiredSize.Height - 10;

                            // Striping restarts on each sheet, so every sheet's first data row is
                            // white.
                            alternato = false;
                            gridLotti = new Grid();
                            // Every sheet gets its own table with its own heading row.
                            AddHeaderDonatori(gridLotti, colorebold, sfondo);
                            rowdetails = 1;

                            tcont = null;
                            tpag = null;
                        }
                        // Rows alternate white and light gray: the first, third and fifth are
                        // white, the second and fourth gray.
                        if (alternato)
                        {
                            AddDonatore(donatore, gridLotti, rowdetails++, colorebold, sfondo);
                        }
                        else
                        {
                            AddDonatore(donatore, gridLotti, rowdetails++, colorebold, sfondobase);
                        }
                        alternato = !alternato;
                    }
                    // The last sheet gets the footer and a page number but no "continua" line.
                    AddFooter(gridLotti, rowdetails, colorebold);
                    gridpag.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
                    gridpag.Children.Add(gridLotti);
                    Grid.SetColumn(gridLotti, 0);
                    Grid.SetRow(gridLotti, row++);

                    gridpag.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
                    TextBlock tpag2 = new TextBlock();
                    tpag2.Text = $"Pag. {_elementsToPrint.Count + 1}";
                    tpag2.FontSize = 10;
                    tpag2.TextAlignment = TextAlignment.Right;
                    tpag2.VerticalAlignment = VerticalAlignment.Bottom;

                    gridpag.Children.Add(tpag2);
                    Grid.SetColumn(tpag2, 0);
                    Grid.SetRow(tpag2, row);

                    _elementsToPrint.Add(gridpag);

                    tpag2 = null;
                }
                else if (list.Count > 0 && typeof(Donazione) == list[0].GetType())
                {
                    // Summed over every donation on every sheet, not per sheet.
                    decimal totale = 0;
                    AddHeaderDonazioni(gridLotti, colorebold, sfondo);
                    int rowdetails = 1;
                    foreach (Donazione donazione in list)
                    {
                        gridLotti.Measure(pageSize);
                        if (gridLotti.DesiredSize.Height > availableHeight)
                        {
                            AddFooter(gridLotti, rowdetails, colorebold);

                            gridpag.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
                            gridpag.Children.Add(gridLotti);
                            Grid.SetColumn(gridLotti, 0);
                            Grid.SetRow(gridLotti, row++);
                            gridpag.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });

                            TextBlock tcont = new TextBlock();
                            tcont.Text = "continua nella pagina successiva ...";
                            tcont.FontSize = 9;
                            tcont.TextAlignment = TextAlignment.Right;
                            tcont.Foreground = new SolidColorBrush(Windows.UI.Colors.Red);
                            gridpag.Children.Add(tcont);
                            Grid.SetColumn(tcont, 0);
                            Grid.SetRow(tcont, row++);

                            gridpag.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
                            TextBlock tpag = new TextBlock();
                            tpag.Text = $"Pag. {_elementsToPrint.Count + 1}";
                            tpag.FontSize = 10;
                            tpag.TextAlignment = TextAlignment.Right;
                            tpag.VerticalAlignment = VerticalAlignment.Bottom;

                            gridpag.Children.Add(tpag);
                            Grid.SetColumn(tpag, 0);
                            Grid.SetRow(tpag, row);

                            _elementsToPrint.Add(gridpag);
                            gridpag = new Grid();
                            gridpag.Padding = new Thickness(30, 30, 30, 40);
                            gridpag.RowSpacing = 8;
                            gridpag.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                            row = 0;
                            if (!string.IsNullOrEmpty(titolo))
                            {
                                gridpag.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });

                                TextBlock titolotext = new TextBlock();
                                titolotext.Text = titolo;
                                titolotext.FontSize = 16;
                                titolotext.FontWeight = Windows.UI.Text.FontWeights.Bold;
                                gridpag.Children.Add(titolotext);
                                Grid.SetColumn(titolotext, 0);
                                Grid.SetRow(titolotext, row++);
                                titolotext = null;
                            }
                            if (!string.IsNullOrEmpty(sottotitolo))
                            {
                                gridpag.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
                                TextBlock sottotitolotext = new TextBlock();
                                sottotitolotext.Text = sottotitolo;
                                sottotitolotext.FontSize = 12;
                                gridpag.Children.Add(sottotitolotext);
                                Grid.SetColumn(sottotitolotext, 0);
                                Grid.SetRow(sottotitolotext, row++);
                                sottotitolotext = null;
                            }
                            gridpag.Measure(pageSize);
                            availableHeight = pageSize.Height - gridpag.DesiredSize.Height - 30;

                            alternato = false;
                            gridLotti = new Grid();
                            AddHeaderDonazioni(gridLotti, colorebold, sfondo);
                            rowdetails = 1;

                            tcont = null;
                            tpag = null;
                        }
                        if (alternato)
                        {

                            AddDonazione(donazione, gridLotti, rowdetails++, colorebold, sfondo);
                        }
                        else
                        {
                            AddDonazione(donazione, gridLotti, rowdetails++, colorebold, sfondobase);
                        }
                        alternato = !alternato;
                        totale += donazione.Importo;
                    }
                    // The total row takes the next data row, and the footer line follows it.
                    AddTotale(totale, gridLotti, rowdetails++, colorebold, sfondobase);
                    AddFooter(gridLotti, rowdetails, colorebold);
                    gridpag.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
                    gridpag.Children.Add(gridLotti);
                    Grid.SetColumn(gridLotti, 0);
                    Grid.SetRow(gridLotti, row++);

                    gridpag.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
                    TextBlock tpag2 = new TextBlock();
                    tpag2.Text = $"Pag. {_elementsToPrint.Count + 1}";
                    tpag2.FontSize = 10;
                    tpag2.TextAlignment = TextAlignment.Right;
                    tpag2.VerticalAlignment = VerticalAlignment.Bottom;

                    gridpag.Children.Add(tpag2);
                    Grid.SetColumn(tpag2, 0);
                    Grid.SetRow(tpag2, row);

                    _elementsToPrint.Add(gridpag);

                    tpag2 = null;
                }

                // Only local references are dropped; the sheets stay alive through
                // _elementsToPrint.
                gridpag = null;
                pageSize = new Size();
                gridLotti = null;

            }
            catch (Exception ex)
            {
                // Any failure is reported on the "Error" channel; sheets already stored before the
                // failure remain and can still be previewed.
                MessagingCenter.Send(ex, "Error");
            }
            // Labels and slips await CreaNextId, so their sheets can come after Loaded has shown an
            // empty preview: the preview is then built here from the new sheets.
            if (IsLoaded)
            {
                primavolta = false;
                StampaPage_Loaded(this, null);
            }
            return true;
        }
        /// <summary>
        /// Draws one slip area: a grid with star columns in ratio 2.8 : 5.5 : 4 and six star rows
        /// summing to 9. The first donor's text goes in row 1 of columns 0 and 2, and the second
        /// donor, when given, in row 4 of the same columns; the middle column stays empty. The
        /// numbers passed in are not used in the text.
        /// </summary>
        void AddBollettino(Donatore item, int numero1, Donatore item2, int numero2, Grid gridpag)
        {
            gridpag.Padding = new Thickness(8, 0, 8, 0);

            gridpag.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(2.8, GridUnitType.Star) });
            gridpag.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(5.5, GridUnitType.Star) });
            gridpag.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(4, GridUnitType.Star) });


            // Row heights are shares of 9: row 1 gets 1.2 / 9, about 13 percent, and row 3 gets
            // 2.2 / 9, about 24 percent.
            gridpag.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(2.2, GridUnitType.Star) });
            gridpag.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1.2, GridUnitType.Star) });
            gridpag.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1.5, GridUnitType.Star) });
            gridpag.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(2.2, GridUnitType.Star) });
            gridpag.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1.2, GridUnitType.Star) });
            gridpag.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(0.7, GridUnitType.Star) });

            double fontsize = 12;
            int padding = 3;

            // Month and two-digit year joined by a dot: month 3 pads to "03", a year of 2000 + 5
            // becomes "05", giving "03.05".
            string mese = System.DateTime.Today.Month.ToString().PadLeft(2, '0') + '.' + (System.DateTime.Today.Year - 2000).ToString().PadLeft(2, '0');
            TextBlock t = new TextBlock();
            t.FontSize = fontsize;
            // Code between asterisks, then group and the month string separated by tabs; then
            // name, address, and postal code with city, on separate lines.
            t.Text = string.Format("*{0}*\t{1}\t{2}\r{3}\r{4}\r{5} {6}", item.Codice, item.Gruppo, mese, item.Nominativo, item.Indirizzo, item.CAP, item.Citta);
            t.HorizontalTextAlignment = Windows.UI.Xaml.TextAlignment.Center;
            gridpag.Children.Add(t);
            Grid.SetColumn(t, 0);
            Grid.SetRow(t, 1);
            TextBlock p = new TextBlock();
            p.FontSize = fontsize;
            p.Text = string.Format("*{0}*\t{1}\t{2}\r{3}\r{4}\r{5} {6}", item.Codice, item.Gruppo, mese, item.Nominativo, item.Indirizzo, item.CAP, item.Citta);
            p.HorizontalTextAlignment = Windows.UI.Xaml.TextAlignment.Center;
            gridpag.Children.Add(p);
            Grid.SetColumn(p, 2);
            Grid.SetRow(p, 1);
            // Both copies of the second donor sit in row 4, mirroring the first donor's two copies
            // in row 1.
            if (item2 != null)
            {
                p = new TextBlock();
                p.FontSize = fontsize;
                p.Text = string.Format("*{0}*\t{1}\t{2}\r{3}\r{4}\r{5} {6}", item2.Codice, item2.Gruppo, mese, item2.Nominativo, item2.Indirizzo, item2.CAP, item2.Citta);
                p.HorizontalTextAlignment = Windows.UI.Xaml.TextAlignment.Center;
                gridpag.Children.Add(p);
                Grid.SetColumn(p, 0);
                Grid.SetRow(p, 4);
                p = new TextBlock();
                p.FontSize = fontsize;
                p.Text = string.Format("*{0}*\t{1}\t{2}\r{3}\r{4}\r{5} {6}", item2.Codice, item2.Gruppo, mese, item2.Nominativo, item2.Indirizzo, item2.CAP, item2.Citta);
                p.HorizontalTextAlignment = Windows.UI.Xaml.TextAlignment.Center;
                gridpag.Children.Add(p);
                Grid.SetColumn(p, 2);
                Grid.SetRow(p, 4);
            }
        }

        /// <summary>
        /// Adds a star row at index riga holding a 1-DIP border with only its top edge drawn,
        /// spanning every column. Data rows draw only vertical lines, so this line closes the
        /// bottom of the table.
        /// </summary>
        internal static void AddFooter(Grid gridlotti, int riga, SolidColorBrush colorebold)
        {
            gridlotti.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
            Border b = new Border
            {
                BorderBrush = colorebold,
                BorderThickness = new Thickness(1, 1, 1, 0),
                Height = 1
            };
            
            gridlotti.Children.Add(b);
            Grid.SetColumn(b, 0);
            Grid.SetRow(b, riga);
            // Spanning the current column count makes the same footer fit the 7-column donor table
            // and the 6-column donation table.
            Grid.SetColumnSpan(b, gridlotti.ColumnDefinitions.Count);
        }
        /// <summary>
        /// Sets up 7 star columns in ratio 1 : 3 : 3 : 2 : 1 : 1 : 1, a total of 12, and fills row
        /// 0 with gray heading cells. At 720 DIPs of width, Nominativo gets 3 / 12 of it, 180 DIPs.
        /// AddDonatore must place its cells in the same column order.
        /// </summary>
        internal static void AddHeaderDonatori(Grid gridpag, SolidColorBrush colorebold, SolidColorBrush sfondo)
        {
            gridpag.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            gridpag.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(3, GridUnitType.Star) });
            gridpag.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(3, GridUnitType.Star) });
            gridpag.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(2, GridUnitType.Star) });
            gridpag.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            gridpag.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            gridpag.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });

            gridpag.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
            double fontsize = 10;

            TextBlock nh = new TextBlock();
            nh.FontSize = fontsize;
            nh.Text = "Codice";
            nh.HorizontalTextAlignment = Windows.UI.Xaml.TextAlignment.Left;
            // Each heading cell draws its left, top and bottom edges; only the last cell also
            // draws the right edge, so neighbouring cells do not double their shared line.
            Border nborder = new Border
            {
                Child = nh,
                Background = sfondo,
                BorderBrush = colorebold,
                BorderThickness = new Thickness(1, 1, 0, 1),
            };
            gridpag.Children.Add(nborder);
            Grid.SetColumn(nborder, 0);
            Grid.SetRow(nborder, 0);

            TextBlock cogh = new TextBlock();
            cogh.FontSize = fontsize;
            cogh.Text = "Nominativo";
            cogh.HorizontalTextAlignment = Windows.UI.Xaml.TextAlignment.Left;
            Border cogborder = new Border
            {
                Child = cogh,
                Background = sfondo,
                BorderBrush = colorebold,
                BorderThickness = new Thickness(1, 1, 0, 1),
            };
            gridpag.Children.Add(cogborder);
            Grid.SetColumn(cogborder, 1);
            Grid.SetRow(cogborder, 0);

            TextBlock indh = new TextBlock();
            indh.FontSize = fontsize;
            indh.Text = "Indirizzo";
            indh.HorizontalTextAlignment = Windows.UI.Xaml.TextAlignment.Left;
            Border indborder = new Border
            {
                Child = indh,
                Background = sfondo,
                BorderBrush = colorebold,
                BorderThickness = new Thickness(1, 1, 0, 1),
            };
            gridpag.Children.Add(indborder);
            Grid.SetColumn(indborder, 2);
            Grid.SetRow(indborder, 0);

            TextBlock cith = new TextBlock();
            cith.FontSize = fontsize;
            cith.Text = "Città";
            cith.HorizontalTextAlignment = Windows.UI.Xaml.TextAlignment.Left;
            Border citborder = new Border
            {
                Child = cith,
                Background = sfondo,
                BorderBrush = colorebold,
                BorderThickness = new Thickness(1, 1, 0, 1),
            };
            gridpag.Children.Add(citborder);
            Grid.SetColumn(citborder, 3);
            Grid.SetRow(citborder, 0);

            TextBlock caph = new TextBlock();
            caph.FontSize = fontsize;
            caph.Text = "CAP";
            caph.HorizontalTextAlignment = Windows.UI.Xaml.TextAlignment.Left;
            Border capborder = new Border
            {
                Child = caph,
                Background = sfondo,
                BorderBrush = colorebold,
                BorderThickness = new Thickness(1, 1, 0, 1),
            };
            gridpag.Children.Add(capborder);
            Grid.SetColumn(capborder, 4);
            Grid.SetRow(capborder, 0);

            TextBlock grph = new TextBlock();
            grph.FontSize = fontsize;
            grph.Text = "Gruppo";
            grph.HorizontalTextAlignment = Windows.UI.Xaml.TextAlignment.Left;
            Border grpborder = new Border
            {
                Child = grph,
                Background = sfondo,
                BorderBrush = colorebold,
                BorderThickness = new Thickness(1, 1, 0, 1),
            };
            gridpag.Children.Add(grpborder);
            Grid.SetColumn(grpborder, 5);
            Grid.SetRow(grpborder, 0);

            TextBlock posh = new TextBlock();
            posh.FontSize = fontsize;
            posh.Text = "Categ.";
            posh.HorizontalTextAlignment = Windows.UI.Xaml.TextAlignment.Left;
            Border posborder = new Border
            {
                Child = posh,
                Background = sfondo,
                BorderBrush = colorebold,
                BorderThickness = new Thickness(1, 1, 1, 1),
            };
            gridpag.Children.Add(posborder);
            Grid.SetColumn(posborder, 6);
            Grid.SetRow(posborder, 0);

        }
        /// <summary>
        /// Adds one Auto row and places the donor's seven fields in it. riga must be the index of
        /// that new row, which holds as long as rows are added in sequence after the heading. Cells
        /// draw only their left edge, the last also its right, so rows are told apart by striping
        /// alone.
        /// </summary>
        internal static void AddDonatore(Donatore donatore, Grid gridpag, int riga, SolidColorBrush colorebold, SolidColorBrush sfondo)
        {
            gridpag.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
            double fontsize = 10;
            int marg = 3;

            TextBlock n = new TextBlock();
            n.FontSize = fontsize;
            // A null text field prints as an empty cell instead of failing.
            n.Text = donatore.Codice ?? "";
            n.HorizontalTextAlignment = Windows.UI.Xaml.TextAlignment.Left;
            Border nborder = new Border
            {
                Child = n,
                BorderBrush = colorebold,
                BorderThickness = new Thickness(1, 0, 0, 0),
                Padding = new Thickness(marg, marg, marg, marg),
                Background = sfondo,
            };
            gridpag.Children.Add(nborder);
            Grid.SetColumn(nborder, 0);
            Grid.SetRow(nborder, riga);

            TextBlock cog = new TextBlock();
            cog.FontSize = fontsize;
            cog.Text = donatore.Nominativo ?? "";
            cog.HorizontalTextAlignment = Windows.UI.Xaml.TextAlignment.Center;
            // Name, address and city wrap and are centred; the Auto row grows to the tallest
            // wrapped cell.
            cog.TextWrapping = TextWrapping.Wrap;
            Border cogborder = new Border
            {
                Child = cog,
                BorderBrush = colorebold,
                BorderThickness = new Thickness(1, 0, 0, 0),
                Padding = new Thickness(marg, marg, marg, marg),
                Background = sfondo,
            };
            gridpag.Children.Add(cogborder);
            Grid.SetColumn(cogborder, 1);
            Grid.SetRow(cogborder, riga);

            TextBlock ind = new TextBlock();
            ind.FontSize = fontsize;
            ind.Text = donatore.Indirizzo ?? "";
            ind.HorizontalTextAlignment = Windows.UI.Xaml.TextAlignment.Center;
            ind.TextWrapping = TextWrapping.Wrap;
            Border indborder = new Border
            {
                Child = ind,
                BorderBrush = colorebold,
                BorderThickness = new Thickness(1, 0, 0, 0),
                Padding = new Thickness(marg, marg, marg, marg),
                Background = sfondo,
            };
            gridpag.Children.Add(indborder);
            Grid.SetColumn(indborder, 2);
            Grid.SetRow(indborder, riga);

            TextBlock cit = new TextBlock();
            cit.FontSize = fontsize;
            cit.Text = donatore.Citta ?? "";
            cit.HorizontalTextAlignment = Windows.UI.Xaml.TextAlignment.Center;
            cit.TextWrapping = TextWrapping.Wrap;
            Border citborder = new Border
            {
                Child = cit,
                BorderBrush = colorebold,
                BorderThickness = new Thickness(1, 0, 0, 0),
                Padding = new Thickness(marg, marg, marg, marg),
                Background = sfondo,
            };
            gridpag.Children.Add(citborder);
            Grid.SetColumn(citborder, 3);
            Grid.SetRow(citborder, riga);

            TextBlock cap = new TextBlock();
            cap.FontSize = fontsize;
            cap.Text = donatore.CAP ?? "";
            cap.HorizontalTextAlignment = Windows.UI.Xaml.TextAlignment.Left;
            Border capborder = new Border
            {
                Child = cap,
                BorderBrush = colorebold,
                BorderThickness = new Thickness(1, 0, 0, 0),
                Padding = new Thickness(marg, marg, marg, marg),
                Background = sfondo,
            };
            gridpag.Children.Add(capborder);
            Grid.SetColumn(capborder, 4);
            Grid.SetRow(capborder, riga);

            TextBlock grp = new TextBlock();
            grp.FontSize = fontsize;
            // Group and category print only when above zero: 0 gives an empty cell and 4 gives
            // "4".
            grp.Text = donatore.Gruppo > 0 ? donatore.Gruppo.ToString() : "";
            grp.HorizontalTextAlignment = Windows.UI.Xaml.TextAlignment.Left;
            Border grpborder = new Border
            {
                Child = grp,
                BorderBrush = colorebold,
                BorderThickness = new Thickness(1, 0, 0, 0),
                Padding = new Thickness(marg, marg, marg, marg),
                Background = sfondo,
            };
            gridpag.Children.Add(grpborder);
            Grid.SetColumn(grpborder, 5);
            Grid.SetRow(grpborder, riga);

            TextBlock pos = new TextBlock();
            pos.FontSize = fontsize;
            pos.Text = donatore.Categoria > 0 ? donatore.Categoria.ToString() : "";
            pos.HorizontalTextAlignment = Windows.UI.Xaml.TextAlignment.Left;
            Border posborder = new Border
            {
                Child = pos,
                BorderBrush = colorebold,
                BorderThickness = new Thickness(1, 0, 1, 0),
                Padding = new Thickness(marg, marg, marg, marg),
                Background = sfondo,
            };
            gridpag.Children.Add(posborder);
            Grid.SetColumn(posborder, 6);
            Grid.SetRow(posborder, riga);
        }
        /// <summary>
        /// Sets up 6 star columns in ratio 1 : 3 : 1 : 1 : 1 : 2 and the heading row for donations.
        /// AddDonazione and AddTotale rely on this order, with the amount in column 5.
        /// </summary>
        internal static void AddHeaderDonazioni(Grid gridpag, SolidColorBrush colorebold, SolidColorBrush sfondo)
        {
            gridpag.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            gridpag.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(3, GridUnitType.Star) });
            gridpag.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            gridpag.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            gridpag.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            gridpag.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(2, GridUnitType.Star) });

            gridpag.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
            double fontsize = 10;

            TextBlock nh = new TextBlock();
            nh.FontSize = fontsize;
            nh.Text = "Codice";
            nh.HorizontalTextAlignment = Windows.UI.Xaml.TextAlignment.Left;
            Border nborder = new Border
            {
                Child = nh,
                Background = sfondo,
                BorderBrush = colorebold,
                BorderThickness = new Thickness(1, 1, 0, 1),
            };
            gridpag.Children.Add(nborder);
            Grid.SetColumn(nborder, 0);
            Grid.SetRow(nborder, 0);

            TextBlock cogh = new TextBlock();
            cogh.FontSize = fontsize;
            cogh.Text = "Nominativo";
            cogh.HorizontalTextAlignment = Windows.UI.Xaml.TextAlignment.Left;
            Border cogborder = new Border
            {
                Child = cogh,
                Background = sfondo,
                BorderBrush = colorebold,
                BorderThickness = new Thickness(1, 1, 0, 1),
            };
            gridpag.Children.Add(cogborder);
            Grid.SetColumn(cogborder, 1);
            Grid.SetRow(cogborder, 0);

            TextBlock indh = new TextBlock();
            indh.FontSize = fontsize;
            indh.Text = "Causale";
            indh.HorizontalTextAlignment = Windows.UI.Xaml.TextAlignment.Left;
            Border indborder = new Border
            {
                Child = indh,
                Background = sfondo,
                BorderBrush = colorebold,
                BorderThickness = new Thickness(1, 1, 0, 1),
            };
            gridpag.Children.Add(indborder);
            Grid.SetColumn(indborder, 2);
            Grid.SetRow(indborder, 0);

            TextBlock caph = new TextBlock();
            caph.FontSize = fontsize;
            caph.Text = "Data Reg.";
            caph.HorizontalTextAlignment = Windows.UI.Xaml.TextAlignment.Left;
            Border capborder = new Border
            {
                Child = caph,
                Background = sfondo,
                BorderBrush = colorebold,
                BorderThickness = new Thickness(1, 1, 0, 1),
            };
            gridpag.Children.Add(capborder);
            Grid.SetColumn(capborder, 3);
            Grid.SetRow(capborder, 0);

            TextBlock cith = new TextBlock();
            cith.FontSize = fontsize;
            cith.Text = "Versamento";
            cith.HorizontalTextAlignment = Windows.UI.Xaml.TextAlignment.Left;
            Border citborder = new Border
            {
                Child = cith,
                Background = sfondo,
                BorderBrush = colorebold,
                BorderThickness = new Thickness(1, 1, 0, 1),
            };
            gridpag.Children.Add(citborder);
            Grid.SetColumn(citborder, 4);
            Grid.SetRow(citborder, 0);

            TextBlock impg = new TextBlock();
            impg.FontSize = fontsize;
            impg.Text = "Importo";
            impg.HorizontalTextAlignment = Windows.UI.Xaml.TextAlignment.Left;
            Border impborder = new Border
            {
                Child = impg,
                Background = sfondo,
                BorderBrush = colorebold,
                BorderThickness = new Thickness(1, 1, 1, 1),
            };
            gridpag.Children.Add(impborder);
            Grid.SetColumn(impborder, 5);
            Grid.SetRow(impborder, 0);

        }
        /// <summary>
        /// Adds one Auto row with a donation's six fields, using the same border rule as
        /// AddDonatore. Causale must not be null, because only its Codice is covered by the
        /// empty-string fallback.
        /// </summary>
        internal static void AddDonazione(Donazione donazione, Grid gridpag, int riga, SolidColorBrush colorebold, SolidColorBrush sfondo)
        {
            gridpag.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
            double fontsize = 10;
            int marg = 3;

            TextBlock n = new TextBlock();
            n.FontSize = fontsize;
            n.Text = donazione.CodiceDonatore ?? "";
            n.HorizontalTextAlignment = Windows.UI.Xaml.TextAlignment.Left;
            Border nborder = new Border
            {
                Child = n,
                BorderBrush = colorebold,
                BorderThickness = new Thickness(1, 0, 0, 0),
                Padding = new Thickness(marg, marg, marg, marg),
                Background = sfondo,
            };
            gridpag.Children.Add(nborder);
            Grid.SetColumn(nborder, 0);
            Grid.SetRow(nborder, riga);

            TextBlock cog = new TextBlock();
            cog.FontSize = fontsize;
            cog.Text = donazione.Nominativo ?? "";
            cog.HorizontalTextAlignment = Windows.UI.Xaml.TextAlignment.Center;
            Border cogborder = new Border
            {
                Child = cog,
                BorderBrush = colorebold,
                BorderThickness = new Thickness(1, 0, 0, 0),
                Padding = new Thickness(marg, marg, marg, marg),
                Background = sfondo,
            };
            gridpag.Children.Add(cogborder);
            Grid.SetColumn(cogborder, 1);
            Grid.SetRow(cogborder, riga);

            TextBlock ind = new TextBlock();
            ind.FontSize = fontsize;
            ind.Text = donazione.Causale.Codice ?? "";
            ind.HorizontalTextAlignment = Windows.UI.Xaml.TextAlignment.Left;
            Border indborder = new Border
            {
                Child = ind,
                BorderBrush = colorebold,
                BorderThickness = new Thickness(1, 0, 0, 0),
                Padding = new Thickness(marg, marg, marg, marg),
                Background = sfondo,
            };
            gridpag.Children.Add(indborder);
            Grid.SetColumn(indborder, 2);
            Grid.SetRow(indborder, riga);

            TextBlock cap = new TextBlock();
            cap.FontSize = fontsize;
            // Both dates use the short date pattern of the current culture.
            cap.Text = donazione.DataRegistrazione.ToShortDateString();
            cap.HorizontalTextAlignment = Windows.UI.Xaml.TextAlignment.Left;
            Border capborder = new Border
            {
                Child = cap,
                BorderBrush = colorebold,
                BorderThickness = new Thickness(1, 0, 0, 0),
                Padding = new Thickness(marg, marg, marg, marg),
                Background = sfondo,
            };
            gridpag.Children.Add(capborder);
            Grid.SetColumn(capborder, 3);
            Grid.SetRow(capborder, riga);

            TextBlock cit = new TextBlock();
            cit.FontSize = fontsize;
            cit.Text = donazione.DataVersamento.ToShortDateString();
            cit.HorizontalTextAlignment = Windows.UI.Xaml.TextAlignment.Left;
            Border citborder = new Border
            {
                Child = cit,
                BorderBrush = colorebold,
                BorderThickness = new Thickness(1, 0, 0, 0),
                Padding = new Thickness(marg, marg, marg, marg),
                Background = sfondo,
            };
            gridpag.Children.Add(citborder);
            Grid.SetColumn(citborder, 4);
            Grid.SetRow(citborder, riga);

            TextBlock imp = new TextBlock();
            imp.FontSize = fontsize;
            // The "c" format prints the amount as currency in the current culture and is
            // right-aligned so the amounts line up.
            imp.Text = donazione.Importo.ToString("c");
            imp.HorizontalTextAlignment = Windows.UI.Xaml.TextAlignment.Right;
            Border impborder = new Border
            {
                Child = imp,
                BorderBrush = colorebold,
                BorderThickness = new Thickness(1, 0, 1, 0),
                Padding = new Thickness(marg, marg, marg, marg),
                Background = sfondo,
            };
            gridpag.Children.Add(impborder);
            Grid.SetColumn(impborder, 5);
            Grid.SetRow(impborder, riga);
        }
        /// <summary>
        /// Adds a bold total row. The label spans columns 0 to 4 and the amount sits in column 5,
        /// below the amounts. Both cells draw a top edge to separate the total from the rows above.
        /// Donations of 10.50 and 4.50 give 15.00, formatted as currency.
        /// </summary>
        internal static void AddTotale(decimal totale, Grid gridpag, int riga, SolidColorBrush colorebold, SolidColorBrush sfondo)
        {
            gridpag.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
            double fontsize = 10;
            int marg = 3;
            TextBlock tot = new TextBlock();
            tot.FontSize = fontsize;
            tot.Text = "Totale";
            tot.HorizontalTextAlignment = Windows.UI.Xaml.TextAlignment.Right;
            tot.FontWeight = Windows.UI.Text.FontWeights.Bold;
            Border totborder = new Border
            {
                Child = tot,
                BorderBrush = colorebold,
                BorderThickness = new Thickness(1, 1, 0, 0),
                Padding = new Thickness(marg, marg, marg, marg),
                Background = sfondo,
            };
            gridpag.Children.Add(totborder);
            Grid.SetColumn(totborder, 0);
            Grid.SetRow(totborder, riga);
            // A span of 5 covers every column before the amount column of the 6-column donation
            // table.
            Grid.SetColumnSpan(totborder, 5);

            TextBlock imp = new TextBlock();
            imp.FontSize = fontsize;
            imp.Text = totale.ToString("c");
            imp.HorizontalTextAlignment = Windows.UI.Xaml.TextAlignment.Right;
            imp.FontWeight = Windows.UI.Text.FontWeights.Bold;
            Border impborder = new Border
            {
                Child = imp,
                BorderBrush = colorebold,
                BorderThickness = new Thickness(1, 1, 1, 0),
                Padding = new Thickness(marg, marg, marg, marg),
                Background = sfondo,
            };
            gridpag.Children.Add(impborder);
            Grid.SetColumn(impborder, 5);
            Grid.SetRow(impborder, riga);
        }


    }
}
