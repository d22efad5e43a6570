namespace Garrovel.Xmltv.KissCon.GUI
{
    partial class FormCon
    {
        /// <summary>
        /// Erstellt die Steuerelemente des Hauptfensters.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tabControlMain = new System.Windows.Forms.TabControl();
            this.tabPageConverter = new System.Windows.Forms.TabPage();
            this.textBoxProgress = new System.Windows.Forms.TextBox();
            this.panelRunSeparator = new System.Windows.Forms.Panel();
            this.panelConverter = new System.Windows.Forms.Panel();
            this.progressBarTransform = new System.Windows.Forms.ProgressBar();
            this.buttonGenerate = new System.Windows.Forms.Button();
            this.tabPageConfig = new System.Windows.Forms.TabPage();
            this.propertyGridSettings = new System.Windows.Forms.PropertyGrid();
            this.tableLayoutPanelSettingsMode = new System.Windows.Forms.TableLayoutPanel();
            this.checkBoxSettingsBasic = new System.Windows.Forms.CheckBox();
            this.checkBoxSettingsExpert = new System.Windows.Forms.CheckBox();
            this.tableLayoutPanelConfigCommands = new System.Windows.Forms.TableLayoutPanel();
            this.buttonSaveSettings = new System.Windows.Forms.Button();
            this.buttonResetSettings = new System.Windows.Forms.Button();
            this.buttonImportSeriesMapping = new System.Windows.Forms.Button();
            this.buttonTestMail = new System.Windows.Forms.Button();
            this.tabPageMapping = new System.Windows.Forms.TabPage();
            this.splitContainerMapping = new System.Windows.Forms.SplitContainer();
            this.dataGridViewEitGenre = new System.Windows.Forms.DataGridView();
            this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewCheckBoxColumn1 = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.dataGridViewCheckBoxColumn21 = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.EitGenre = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.bindingSourceCategory = new System.Windows.Forms.BindingSource(this.components);
            this.comboBoxEitGenre = new System.Windows.Forms.ComboBox();
            this.bindingSourceEitGenres = new System.Windows.Forms.BindingSource(this.components);
            this.panelCategoryFilter = new System.Windows.Forms.Panel();
            this.textBoxGenreFilter = new System.Windows.Forms.TextBox();
            this.checkBoxFilterUnmapped = new System.Windows.Forms.CheckBox();
            this.splitContainerShows = new System.Windows.Forms.SplitContainer();
            this.dataGridViewShows = new System.Windows.Forms.DataGridView();
            this.TheTvDbCombined = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.nameDataGridViewTextBoxColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.IsMovie = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.IsSeries = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.CategoryCount = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.CategoryString = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.bindingSourceShows = new System.Windows.Forms.BindingSource(this.components);
            this.panelShowFilter = new System.Windows.Forms.Panel();
            this.textBoxShowFilter = new System.Windows.Forms.TextBox();
            this.checkBoxUseCategoriesAsFilter = new System.Windows.Forms.CheckBox();
            this.checkBoxShowTheTvDb = new System.Windows.Forms.CheckBox();
            this.dataGridViewShowCategories = new System.Windows.Forms.DataGridView();
            this.senderKennungDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.beginnDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.endeDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.sendungDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.originaltitelDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Staffel = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Folge = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.genreDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.kategorietextDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.keywordsDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.bindingSourceAirTimes = new System.Windows.Forms.BindingSource(this.components);
            this.tableLayoutPanelMappingCommands = new System.Windows.Forms.TableLayoutPanel();
            this.buttonSaveMapping = new System.Windows.Forms.Button();
            this.buttonResetMapping = new System.Windows.Forms.Button();
            this.buttonRemoveUnusedGenres = new System.Windows.Forms.Button();
            this.tabPageSeries = new System.Windows.Forms.TabPage();
            this.groupBoxEpisodes = new System.Windows.Forms.GroupBox();
            this.dataGridViewEpisodes = new System.Windows.Forms.DataGridView();
            this.HasMatch = new System.Windows.Forms.DataGridViewImageColumn();
            this.seasonNumberDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.episodeNumberDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.nameDataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.matchSeriesDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.matchEpisodeDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.matchDistanceDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.imagePathDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.bindingSourceSeries = new System.Windows.Forms.BindingSource(this.components);
            this.bindingSourceEpisodes = new System.Windows.Forms.BindingSource(this.components);
            this.groupBoxSeries = new System.Windows.Forms.GroupBox();
            this.comboBoxSeries = new System.Windows.Forms.ComboBox();
            this.panelSeries = new System.Windows.Forms.Panel();
            this.buttonSaveCache = new System.Windows.Forms.Button();
            this.tabPageTvm = new System.Windows.Forms.TabPage();
            this.splitContainerTvm = new System.Windows.Forms.SplitContainer();
            this.dataGridViewTvmCategories = new System.Windows.Forms.DataGridView();
            this.genreDataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.categoriesDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Keywords = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.bindingSourceTvmCategories = new System.Windows.Forms.BindingSource(this.components);
            this.textBoxTvmCategoryFilter = new System.Windows.Forms.TextBox();
            this.dataGridViewTvmShows = new System.Windows.Forms.DataGridView();
            this.senderKennungDataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.beginnDataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.sendungDataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.originaltitelDataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.genreDataGridViewTextBoxColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.kategorietextDataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.keywordsDataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.bindingSourceTvmShows = new System.Windows.Forms.BindingSource(this.components);
            this.tvdatenDataSet = new Garrovel.Xmltv.KissCon.Daten.tvdatenDataSet();
            this.tVDatenTableAdapter = new Garrovel.Xmltv.KissCon.Daten.tvdatenDataSetTableAdapters.TVDatenTableAdapter();
            this.senderTableAdapter = new Garrovel.Xmltv.KissCon.Daten.tvdatenDataSetTableAdapters.SenderTableAdapter();
            this.tableAdapterManager = new Garrovel.Xmltv.KissCon.Daten.tvdatenDataSetTableAdapters.TableAdapterManager();
            this.backgroundWorkerTransform = new System.ComponentModel.BackgroundWorker();
            this.toolTipManager = new System.Windows.Forms.ToolTip(this.components);
            this.openFileDialogSeriesMapping = new System.Windows.Forms.OpenFileDialog();
            this.tabControlMain.SuspendLayout();
            this.tabPageConverter.SuspendLayout();
            this.panelConverter.SuspendLayout();
            this.tabPageConfig.SuspendLayout();
            this.tableLayoutPanelSettingsMode.SuspendLayout();
            this.tableLayoutPanelConfigCommands.SuspendLayout();
            this.tabPageMapping.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerMapping)).BeginInit();
            this.splitContainerMapping.Panel1.SuspendLayout();
            this.splitContainerMapping.Panel2.SuspendLayout();
            this.splitContainerMapping.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewEitGenre)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSourceCategory)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSourceEitGenres)).BeginInit();
            this.panelCategoryFilter.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerShows)).BeginInit();
            this.splitContainerShows.Panel1.SuspendLayout();
            this.splitContainerShows.Panel2.SuspendLayout();
            this.splitContainerShows.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewShows)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSourceShows)).BeginInit();
            this.panelShowFilter.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewShowCategories)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSourceAirTimes)).BeginInit();
            this.tableLayoutPanelMappingCommands.SuspendLayout();
            this.tabPageSeries.SuspendLayout();
            this.groupBoxEpisodes.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewEpisodes)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSourceSeries)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSourceEpisodes)).BeginInit();
            this.groupBoxSeries.SuspendLayout();
            this.panelSeries.SuspendLayout();
            this.tabPageTvm.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerTvm)).BeginInit();
            this.splitContainerTvm.Panel1.SuspendLayout();
            this.splitContainerTvm.Panel2.SuspendLayout();
            this.splitContainerTvm.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewTvmCategories)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSourceTvmCategories)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewTvmShows)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSourceTvmShows)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tvdatenDataSet)).BeginInit();
            this.SuspendLayout();
            // 
            // tabControlMain
            // 
            this.tabControlMain.Controls.Add(this.tabPageConverter);
            this.tabControlMain.Controls.Add(this.tabPageConfig);
            this.tabControlMain.Controls.Add(this.tabPageMapping);
            this.tabControlMain.Controls.Add(this.tabPageSeries);
            this.tabControlMain.Controls.Add(this.tabPageTvm);
            this.tabControlMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControlMain.Name = "tabControlMain";
            this.tabControlMain.SelectedIndex = 0;
            this.tabControlMain.TabIndex = 0;
            this.tabControlMain.SelectedIndexChanged += new System.EventHandler(this.tabControlMain_SelectedIndexChanged);
            this.tabControlMain.DoubleClick += new System.EventHandler(this.tabControlMain_DoubleClick);
            // 
            // tabPageConverter
            // 
            this.tabPageConverter.Controls.Add(this.textBoxProgress);
            this.tabPageConverter.Controls.Add(this.panelRunSeparator);
            this.tabPageConverter.Controls.Add(this.panelConverter);
            this.tabPageConverter.Name = "tabPageConverter";
            this.tabPageConverter.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageConverter.TabIndex = 0;
            this.tabPageConverter.Text = "Konverter";
            this.tabPageConverter.UseVisualStyleBackColor = true;
            // 
            // textBoxProgress
            // 
            this.textBoxProgress.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBoxProgress.Multiline = true;
            this.textBoxProgress.Name = "textBoxProgress";
            this.textBoxProgress.ReadOnly = true;
            this.textBoxProgress.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.textBoxProgress.TabIndex = 2;
            // 
            // panelRunSeparator
            // 
            this.panelRunSeparator.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelRunSeparator.Name = "panelRunSeparator";
            this.panelRunSeparator.Size = new System.Drawing.Size(886, 6);
            this.panelRunSeparator.TabIndex = 1;
            // 
            // panelConverter
            // 
            this.panelConverter.Controls.Add(this.progressBarTransform);
            this.panelConverter.Controls.Add(this.buttonGenerate);
            this.panelConverter.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelConverter.Name = "panelConverter";
            this.panelConverter.Size = new System.Drawing.Size(886, 40);
            this.panelConverter.TabIndex = 0;
            // 
            // progressBarTransform
            // 
            this.progressBarTransform.Dock = System.Windows.Forms.DockStyle.Fill;
            this.progressBarTransform.Name = "progressBarTransform";
            this.progressBarTransform.TabIndex = 1;
            this.progressBarTransform.Visible = false;
            // 
            // buttonGenerate
            // 
            this.buttonGenerate.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonGenerate.Name = "buttonGenerate";
            this.buttonGenerate.TabIndex = 0;
            this.buttonGenerate.Text = "XMLTV-Datei erzeugen";
            this.buttonGenerate.UseVisualStyleBackColor = true;
            this.buttonGenerate.Click += new System.EventHandler(this.buttonGenerate_Click);
            // 
            // tabPageConfig
            // 
            this.tabPageConfig.Controls.Add(this.propertyGridSettings);
            this.tabPageConfig.Controls.Add(this.tableLayoutPanelSettingsMode);
            this.tabPageConfig.Controls.Add(this.tableLayoutPanelConfigCommands);
            this.tabPageConfig.Name = "tabPageConfig";
            this.tabPageConfig.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageConfig.TabIndex = 1;
            this.tabPageConfig.Text = "Einstellungen";
            this.tabPageConfig.UseVisualStyleBackColor = true;
            // 
            // propertyGridSettings
            // 
            this.propertyGridSettings.Dock = System.Windows.Forms.DockStyle.Fill;
            this.propertyGridSettings.Name = "propertyGridSettings";
            this.propertyGridSettings.TabIndex = 1;
            // 
            // tableLayoutPanelSettingsMode
            // 
            this.tableLayoutPanelSettingsMode.ColumnCount = 2;
            this.tableLayoutPanelSettingsMode.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanelSettingsMode.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanelSettingsMode.Controls.Add(this.checkBoxSettingsBasic, 0, 0);
            this.tableLayoutPanelSettingsMode.Controls.Add(this.checkBoxSettingsExpert, 1, 0);
            this.tableLayoutPanelSettingsMode.Dock = System.Windows.Forms.DockStyle.Top;
            this.tableLayoutPanelSettingsMode.Name = "tableLayoutPanelSettingsMode";
            this.tableLayoutPanelSettingsMode.RowCount = 1;
            this.tableLayoutPanelSettingsMode.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelSettingsMode.Size = new System.Drawing.Size(886, 30);
            this.tableLayoutPanelSettingsMode.TabIndex = 0;
            // 
            // checkBoxSettingsBasic
            // 
            this.checkBoxSettingsBasic.Checked = true;
            this.checkBoxSettingsBasic.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxSettingsBasic.Dock = System.Windows.Forms.DockStyle.Fill;
            this.checkBoxSettingsBasic.Name = "checkBoxSettingsBasic";
            this.checkBoxSettingsBasic.TabIndex = 0;
            this.checkBoxSettingsBasic.Text = "Basis-Einstellungen";
            this.checkBoxSettingsBasic.UseVisualStyleBackColor = true;
            this.checkBoxSettingsBasic.CheckedChanged += new System.EventHandler(this.checkBoxSettingsBasic_CheckedChanged);
            // 
            // checkBoxSettingsExpert
            // 
            this.checkBoxSettingsExpert.Dock = System.Windows.Forms.DockStyle.Fill;
            this.checkBoxSettingsExpert.Name = "checkBoxSettingsExpert";
            this.checkBoxSettingsExpert.TabIndex = 1;
            this.checkBoxSettingsExpert.Text = "Experten-Einstellungen";
            this.checkBoxSettingsExpert.UseVisualStyleBackColor = true;
            this.checkBoxSettingsExpert.CheckedChanged += new System.EventHandler(this.checkBoxSettingsExpert_CheckedChanged);
            // 
            // tableLayoutPanelConfigCommands
            // 
            this.tableLayoutPanelConfigCommands.ColumnCount = 4;
            this.tableLayoutPanelConfigCommands.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.tableLayoutPanelConfigCommands.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.tableLayoutPanelConfigCommands.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.tableLayoutPanelConfigCommands.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.tableLayoutPanelConfigCommands.Controls.Add(this.buttonSaveSettings, 0, 0);
            this.tableLayoutPanelConfigCommands.Controls.Add(this.buttonResetSettings, 1, 0);
            this.tableLayoutPanelConfigCommands.Controls.Add(this.buttonImportSeriesMapping, 2, 0);
            this.tableLayoutPanelConfigCommands.Controls.Add(this.buttonTestMail, 3, 0);
            this.tableLayoutPanelConfigCommands.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.tableLayoutPanelConfigCommands.Name = "tableLayoutPanelConfigCommands";
            this.tableLayoutPanelConfigCommands.RowCount = 1;
            this.tableLayoutPanelConfigCommands.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelConfigCommands.Size = new System.Drawing.Size(886, 36);
            this.tableLayoutPanelConfigCommands.TabIndex = 2;
            // 
            // buttonSaveSettings
            // 
            this.buttonSaveSettings.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonSaveSettings.Name = "buttonSaveSettings";
            this.buttonSaveSettings.TabIndex = 0;
            this.buttonSaveSettings.Text = "Einstellungen speichern";
            this.buttonSaveSettings.UseVisualStyleBackColor = true;
            this.buttonSaveSettings.Click += new System.EventHandler(this.buttonSaveSettings_Click);
            // 
            // buttonResetSettings
            // 
            this.buttonResetSettings.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonResetSettings.Name = "buttonResetSettings";
            this.buttonResetSettings.TabIndex = 1;
            this.buttonResetSettings.Text = "Standardwerte wiederherstellen";
            this.buttonResetSettings.UseVisualStyleBackColor = true;
            this.buttonResetSettings.Click += new System.EventHandler(this.buttonResetSettings_Click);
            // 
            // buttonImportSeriesMapping
            // 
            this.buttonImportSeriesMapping.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonImportSeriesMapping.Name = "buttonImportSeriesMapping";
            this.buttonImportSeriesMapping.TabIndex = 2;
            this.buttonImportSeriesMapping.Text = "Serien-Mapping importieren...";
            this.buttonImportSeriesMapping.UseVisualStyleBackColor = true;
            this.buttonImportSeriesMapping.Click += new System.EventHandler(this.buttonImportSeriesMapping_Click);
            // 
            // buttonTestMail
            // 
            this.buttonTestMail.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonTestMail.Name = "buttonTestMail";
            this.buttonTestMail.TabIndex = 3;
            this.buttonTestMail.Text = "Testmail senden";
            this.buttonTestMail.UseVisualStyleBackColor = true;
            this.buttonTestMail.Click += new System.EventHandler(this.buttonTestMail_Click);
            // 
            // tabPageMapping
            // 
            this.tabPageMapping.Controls.Add(this.splitContainerMapping);
            this.tabPageMapping.Controls.Add(this.tableLayoutPanelMappingCommands);
            this.tabPageMapping.Name = "tabPageMapping";
            this.tabPageMapping.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageMapping.TabIndex = 2;
            this.tabPageMapping.Text = "Genre-Mapping";
            this.tabPageMapping.UseVisualStyleBackColor = true;
            // 
            // splitContainerMapping
            // 
            this.splitContainerMapping.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainerMapping.Name = "splitContainerMapping";
            // 
            // splitContainerMapping.Panel1
            // 
            this.splitContainerMapping.Panel1.Controls.Add(this.dataGridViewEitGenre);
            this.splitContainerMapping.Panel1.Controls.Add(this.comboBoxEitGenre);
            this.splitContainerMapping.Panel1.Controls.Add(this.panelCategoryFilter);
            // 
            // splitContainerMapping.Panel2
            // 
            this.splitContainerMapping.Panel2.Controls.Add(this.splitContainerShows);
            this.splitContainerMapping.Size = new System.Drawing.Size(886, 520);
            this.splitContainerMapping.SplitterDistance = 360;
            this.splitContainerMapping.TabIndex = 0;
            // 
            // dataGridViewEitGenre
            // 
            this.dataGridViewEitGenre.AllowUserToAddRows = false;
            this.dataGridViewEitGenre.AllowUserToDeleteRows = false;
            this.dataGridViewEitGenre.AutoGenerateColumns = false;
            this.dataGridViewEitGenre.ColumnHeadersHeight = 90;
            this.dataGridViewEitGenre.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.dataGridViewEitGenre.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.dataGridViewTextBoxColumn1,
            this.dataGridViewCheckBoxColumn1,
            this.dataGridViewCheckBoxColumn21,
            this.EitGenre});
            this.dataGridViewEitGenre.DataSource = this.bindingSourceCategory;
            this.dataGridViewEitGenre.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridViewEitGenre.Name = "dataGridViewEitGenre";
            this.dataGridViewEitGenre.RowHeadersWidth = 20;
            this.dataGridViewEitGenre.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridViewEitGenre.TabIndex = 1;
            this.dataGridViewEitGenre.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.dataGridViewCategories_CellPainting);
            this.dataGridViewEitGenre.ColumnHeaderMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridViewCategories_ColumnHeaderMouseClick);
            this.dataGridViewEitGenre.KeyUp += new System.Windows.Forms.KeyEventHandler(this.dataGridViewCategories_KeyUp);
            // 
            // dataGridViewTextBoxColumn1
            // 
            this.dataGridViewTextBoxColumn1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.dataGridViewTextBoxColumn1.DataPropertyName = "Name";
            this.dataGridViewTextBoxColumn1.HeaderText = "Genre";
            this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
            this.dataGridViewTextBoxColumn1.ReadOnly = true;
            // 
            // dataGridViewCheckBoxColumn1
            // 
            this.dataGridViewCheckBoxColumn1.DataPropertyName = "Hidden";
            this.dataGridViewCheckBoxColumn1.HeaderText = "Ausblenden";
            this.dataGridViewCheckBoxColumn1.Name = "dataGridViewCheckBoxColumn1";
            this.dataGridViewCheckBoxColumn1.Width = 30;
            // 
            // dataGridViewCheckBoxColumn21
            // 
            this.dataGridViewCheckBoxColumn21.DataPropertyName = "TheTVDB";
            this.dataGridViewCheckBoxColumn21.HeaderText = "TheTVDB";
            this.dataGridViewCheckBoxColumn21.Name = "dataGridViewCheckBoxColumn21";
            this.dataGridViewCheckBoxColumn21.Width = 30;
            // 
            // EitGenre
            // 
            this.EitGenre.DataPropertyName = "EitGenre";
            this.EitGenre.HeaderText = "EIT-Genre";
            this.EitGenre.Name = "EitGenre";
            this.EitGenre.ReadOnly = true;
            this.EitGenre.Width = 120;
            // 
            // bindingSourceCategory
            // 
            this.bindingSourceCategory.DataSource = typeof(Garrovel.Xmltv.KissCon.Code.Category);
            this.bindingSourceCategory.CurrentChanged += new System.EventHandler(this.bindingSourceCategory_CurrentChanged);
            // 
            // comboBoxEitGenre
            // 
            this.comboBoxEitGenre.DataSource = this.bindingSourceEitGenres;
            this.comboBoxEitGenre.DisplayMember = "DisplayMember";
            this.comboBoxEitGenre.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.comboBoxEitGenre.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxEitGenre.Name = "comboBoxEitGenre";
            this.comboBoxEitGenre.TabIndex = 2;
            this.toolTipManager.SetToolTip(this.comboBoxEitGenre, "EIT-Genre für alle markierten Genres setzen");
            this.comboBoxEitGenre.SelectedIndexChanged += new System.EventHandler(this.comboBoxEitGenre_SelectedIndexChanged);
            // 
            // bindingSourceEitGenres
            // 
            this.bindingSourceEitGenres.DataSource = typeof(Garrovel.Xmltv.KissCon.Code.EitGenre);
            // 
            // panelCategoryFilter
            // 
            this.panelCategoryFilter.Controls.Add(this.textBoxGenreFilter);
            this.panelCategoryFilter.Controls.Add(this.checkBoxFilterUnmapped);
            this.panelCategoryFilter.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelCategoryFilter.Name = "panelCategoryFilter";
            this.panelCategoryFilter.Size = new System.Drawing.Size(360, 24);
            this.panelCategoryFilter.TabIndex = 0;
            // 
            // textBoxGenreFilter
            // 
            this.textBoxGenreFilter.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBoxGenreFilter.Name = "textBoxGenreFilter";
            this.textBoxGenreFilter.TabIndex = 0;
            this.toolTipManager.SetToolTip(this.textBoxGenreFilter, "Genres filtern");
            this.textBoxGenreFilter.TextChanged += new System.EventHandler(this.textBoxGenreFilter_TextChanged);
            // 
            // checkBoxFilterUnmapped
            // 
            this.checkBoxFilterUnmapped.Dock = System.Windows.Forms.DockStyle.Right;
            this.checkBoxFilterUnmapped.Name = "checkBoxFilterUnmapped";
            this.checkBoxFilterUnmapped.Size = new System.Drawing.Size(140, 24);
            this.checkBoxFilterUnmapped.TabIndex = 1;
            this.checkBoxFilterUnmapped.Text = "nur nicht zugeordnete";
            this.checkBoxFilterUnmapped.UseVisualStyleBackColor = true;
            this.checkBoxFilterUnmapped.CheckedChanged += new System.EventHandler(this.checkBoxFilterUnmapped_CheckedChanged);
            // 
            // splitContainerShows
            // 
            this.splitContainerShows.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainerShows.Name = "splitContainerShows";
            this.splitContainerShows.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainerShows.Panel1
            // 
            this.splitContainerShows.Panel1.Controls.Add(this.dataGridViewShows);
            this.splitContainerShows.Panel1.Controls.Add(this.panelShowFilter);
            // 
            // splitContainerShows.Panel2
            // 
            this.splitContainerShows.Panel2.Controls.Add(this.dataGridViewShowCategories);
            this.splitContainerShows.Size = new System.Drawing.Size(522, 520);
            this.splitContainerShows.SplitterDistance = 320;
            this.splitContainerShows.TabIndex = 0;
            // 
            // dataGridViewShows
            // 
            this.dataGridViewShows.AllowUserToAddRows = false;
            this.dataGridViewShows.AllowUserToDeleteRows = false;
            this.dataGridViewShows.AutoGenerateColumns = false;
            this.dataGridViewShows.ColumnHeadersHeight = 60;
            this.dataGridViewShows.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.dataGridViewShows.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.TheTvDbCombined,
            this.nameDataGridViewTextBoxColumn2,
            this.IsMovie,
            this.IsSeries,
            this.CategoryCount,
            this.CategoryString});
            this.dataGridViewShows.DataSource = this.bindingSourceShows;
            this.dataGridViewShows.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridViewShows.Name = "dataGridViewShows";
            this.dataGridViewShows.RowHeadersVisible = false;
            this.dataGridViewShows.TabIndex = 1;
            this.dataGridViewShows.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.dataGridViewShows_CellPainting);
            this.dataGridViewShows.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.dataGridViewCategorySeries_CellPainting);
            // 
            // TheTvDbCombined
            // 
            this.TheTvDbCombined.DataPropertyName = "TheTvDbCombined";
            this.TheTvDbCombined.HeaderText = "TheTVDB";
            this.TheTvDbCombined.Name = "TheTvDbCombined";
            this.TheTvDbCombined.ThreeState = true;
            this.TheTvDbCombined.Width = 30;
            // 
            // nameDataGridViewTextBoxColumn2
            // 
            this.nameDataGridViewTextBoxColumn2.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.nameDataGridViewTextBoxColumn2.DataPropertyName = "Name";
            this.nameDataGridViewTextBoxColumn2.HeaderText = "Sendung";
            this.nameDataGridViewTextBoxColumn2.Name = "nameDataGridViewTextBoxColumn2";
            this.nameDataGridViewTextBoxColumn2.ReadOnly = true;
            // 
            // IsMovie
            // 
            this.IsMovie.DataPropertyName = "IsMovie";
            this.IsMovie.HeaderText = "Film";
            this.IsMovie.Name = "IsMovie";
            this.IsMovie.Width = 30;
            // 
            // IsSeries
            // 
            this.IsSeries.DataPropertyName = "IsSeries";
            this.IsSeries.HeaderText = "Serie";
            this.IsSeries.Name = "IsSeries";
            this.IsSeries.Width = 40;
            // 
            // CategoryCount
            // 
            this.CategoryCount.DataPropertyName = "CategoryCount";
            this.CategoryCount.HeaderText = "Anzahl";
            this.CategoryCount.Name = "CategoryCount";
            this.CategoryCount.ReadOnly = true;
            this.CategoryCount.Width = 50;
            // 
            // CategoryString
            // 
            this.CategoryString.DataPropertyName = "CategoryString";
            this.CategoryString.HeaderText = "Genres";
            this.CategoryString.Name = "CategoryString";
            this.CategoryString.ReadOnly = true;
            this.CategoryString.Width = 150;
            // 
            // bindingSourceShows
            // 
            this.bindingSourceShows.DataSource = typeof(Garrovel.Xmltv.KissCon.Code.Show);
            this.bindingSourceShows.CurrentChanged += new System.EventHandler(this.bindingSourceShows_CurrentChanged);
            // 
            // panelShowFilter
            // 
            this.panelShowFilter.Controls.Add(this.textBoxShowFilter);
            this.panelShowFilter.Controls.Add(this.checkBoxUseCategoriesAsFilter);
            this.panelShowFilter.Controls.Add(this.checkBoxShowTheTvDb);
            this.panelShowFilter.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelShowFilter.Name = "panelShowFilter";
            this.panelShowFilter.Size = new System.Drawing.Size(522, 24);
            this.panelShowFilter.TabIndex = 0;
            // 
            // textBoxShowFilter
            // 
            this.textBoxShowFilter.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBoxShowFilter.Name = "textBoxShowFilter";
            this.textBoxShowFilter.TabIndex = 0;
            this.toolTipManager.SetToolTip(this.textBoxShowFilter, "Sendungen filtern");
            this.textBoxShowFilter.TextChanged += new System.EventHandler(this.textBoxShowFilter_TextChanged);
            // 
            // checkBoxUseCategoriesAsFilter
            // 
            this.checkBoxUseCategoriesAsFilter.Dock = System.Windows.Forms.DockStyle.Right;
            this.checkBoxUseCategoriesAsFilter.Name = "checkBoxUseCategoriesAsFilter";
            this.checkBoxUseCategoriesAsFilter.Size = new System.Drawing.Size(120, 24);
            this.checkBoxUseCategoriesAsFilter.TabIndex = 1;
            this.checkBoxUseCategoriesAsFilter.Text = "Genre als Filter";
            this.checkBoxUseCategoriesAsFilter.UseVisualStyleBackColor = true;
            this.checkBoxUseCategoriesAsFilter.CheckedChanged += new System.EventHandler(this.checkBoxUseCategoriesAsFilter_CheckedChanged);
            // 
            // checkBoxShowTheTvDb
            // 
            this.checkBoxShowTheTvDb.Checked = true;
            this.checkBoxShowTheTvDb.CheckState = System.Windows.Forms.CheckState.Indeterminate;
            this.checkBoxShowTheTvDb.Dock = System.Windows.Forms.DockStyle.Right;
            this.checkBoxShowTheTvDb.Name = "checkBoxShowTheTvDb";
            this.checkBoxShowTheTvDb.Size = new System.Drawing.Size(90, 24);
            this.checkBoxShowTheTvDb.TabIndex = 2;
            this.checkBoxShowTheTvDb.Text = "TheTVDB";
            this.checkBoxShowTheTvDb.ThreeState = true;
            this.toolTipManager.SetToolTip(this.checkBoxShowTheTvDb, "Sendungen mit (Haken), ohne (leer) oder unabhängig von (Kasten) TheTVDB anzeigen");
            this.checkBoxShowTheTvDb.UseVisualStyleBackColor = true;
            this.checkBoxShowTheTvDb.CheckStateChanged += new System.EventHandler(this.checkBoxShowTheTvDb_CheckedChanged);
            // 
            // dataGridViewShowCategories
            // 
            this.dataGridViewShowCategories.AllowUserToAddRows = false;
            this.dataGridViewShowCategories.AllowUserToDeleteRows = false;
            this.dataGridViewShowCategories.AutoGenerateColumns = false;
            this.dataGridViewShowCategories.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.senderKennungDataGridViewTextBoxColumn,
            this.beginnDataGridViewTextBoxColumn,
            this.endeDataGridViewTextBoxColumn,
            this.sendungDataGridViewTextBoxColumn,
            this.originaltitelDataGridViewTextBoxColumn,
            this.Staffel,
            this.Folge,
            this.genreDataGridViewTextBoxColumn,
            this.kategorietextDataGridViewTextBoxColumn,
            this.keywordsDataGridViewTextBoxColumn});
            this.dataGridViewShowCategories.DataSource = this.bindingSourceAirTimes;
            this.dataGridViewShowCategories.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridViewShowCategories.Name = "dataGridViewShowCategories";
            this.dataGridViewShowCategories.ReadOnly = true;
            this.dataGridViewShowCategories.RowHeadersWidth = 20;
            this.dataGridViewShowCategories.TabIndex = 0;
            // 
            // senderKennungDataGridViewTextBoxColumn
            // 
            this.senderKennungDataGridViewTextBoxColumn.DataPropertyName = "SenderKennung";
            this.senderKennungDataGridViewTextBoxColumn.HeaderText = "Sender";
            this.senderKennungDataGridViewTextBoxColumn.Name = "senderKennungDataGridViewTextBoxColumn";
            // 
            // beginnDataGridViewTextBoxColumn
            // 
            this.beginnDataGridViewTextBoxColumn.DataPropertyName = "Beginn";
            this.beginnDataGridViewTextBoxColumn.HeaderText = "Beginn";
            this.beginnDataGridViewTextBoxColumn.Name = "beginnDataGridViewTextBoxColumn";
            // 
            // endeDataGridViewTextBoxColumn
            // 
            this.endeDataGridViewTextBoxColumn.DataPropertyName = "Ende";
            this.endeDataGridViewTextBoxColumn.HeaderText = "Ende";
            this.endeDataGridViewTextBoxColumn.Name = "endeDataGridViewTextBoxColumn";
            // 
            // sendungDataGridViewTextBoxColumn
            // 
            this.sendungDataGridViewTextBoxColumn.DataPropertyName = "Sendung";
            this.sendungDataGridViewTextBoxColumn.HeaderText = "Sendung";
            this.sendungDataGridViewTextBoxColumn.Name = "sendungDataGridViewTextBoxColumn";
            // 
            // originaltitelDataGridViewTextBoxColumn
            // 
            this.originaltitelDataGridViewTextBoxColumn.DataPropertyName = "Originaltitel";
            this.originaltitelDataGridViewTextBoxColumn.HeaderText = "Originaltitel";
            this.originaltitelDataGridViewTextBoxColumn.Name = "originaltitelDataGridViewTextBoxColumn";
            // 
            // Staffel
            // 
            this.Staffel.DataPropertyName = "Staffel";
            this.Staffel.HeaderText = "Staffel";
            this.Staffel.Name = "Staffel";
            this.Staffel.Width = 50;
            // 
            // Folge
            // 
            this.Folge.DataPropertyName = "Folge";
            this.Folge.HeaderText = "Folge";
            this.Folge.Name = "Folge";
            this.Folge.Width = 50;
            // 
            // genreDataGridViewTextBoxColumn
            // 
            this.genreDataGridViewTextBoxColumn.DataPropertyName = "Genre";
            this.genreDataGridViewTextBoxColumn.HeaderText = "Genre";
            this.genreDataGridViewTextBoxColumn.Name = "genreDataGridViewTextBoxColumn";
            // 
            // kategorietextDataGridViewTextBoxColumn
            // 
            this.kategorietextDataGridViewTextBoxColumn.DataPropertyName = "Kategorietext";
            this.kategorietextDataGridViewTextBoxColumn.HeaderText = "Kategorie";
            this.kategorietextDataGridViewTextBoxColumn.Name = "kategorietextDataGridViewTextBoxColumn";
            // 
            // keywordsDataGridViewTextBoxColumn
            // 
            this.keywordsDataGridViewTextBoxColumn.DataPropertyName = "Keywords";
            this.keywordsDataGridViewTextBoxColumn.HeaderText = "Keywords";
            this.keywordsDataGridViewTextBoxColumn.Name = "keywordsDataGridViewTextBoxColumn";
            // 
            // bindingSourceAirTimes
            // 
            this.bindingSourceAirTimes.DataSource = typeof(Garrovel.Xmltv.KissCon.Daten.tvdatenDataSet.TVDatenRow);
            // 
            // tableLayoutPanelMappingCommands
            // 
            this.tableLayoutPanelMappingCommands.ColumnCount = 3;
            this.tableLayoutPanelMappingCommands.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this.tableLayoutPanelMappingCommands.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this.tableLayoutPanelMappingCommands.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this.tableLayoutPanelMappingCommands.Controls.Add(this.buttonSaveMapping, 0, 0);
            this.tableLayoutPanelMappingCommands.Controls.Add(this.buttonResetMapping, 1, 0);
            this.tableLayoutPanelMappingCommands.Controls.Add(this.buttonRemoveUnusedGenres, 2, 0);
            this.tableLayoutPanelMappingCommands.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.tableLayoutPanelMappingCommands.Name = "tableLayoutPanelMappingCommands";
            this.tableLayoutPanelMappingCommands.RowCount = 1;
            this.tableLayoutPanelMappingCommands.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelMappingCommands.Size = new System.Drawing.Size(886, 36);
            this.tableLayoutPanelMappingCommands.TabIndex = 1;
            // 
            // buttonSaveMapping
            // 
            this.buttonSaveMapping.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonSaveMapping.Name = "buttonSaveMapping";
            this.buttonSaveMapping.TabIndex = 0;
            this.buttonSaveMapping.Text = "Mapping speichern";
            this.buttonSaveMapping.UseVisualStyleBackColor = true;
            this.buttonSaveMapping.Click += new System.EventHandler(this.buttonSaveMappings_Click);
            // 
            // buttonResetMapping
            // 
            this.buttonResetMapping.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonResetMapping.Name = "buttonResetMapping";
            this.buttonResetMapping.TabIndex = 1;
            this.buttonResetMapping.Text = "Mapping zurücksetzen";
            this.buttonResetMapping.UseVisualStyleBackColor = true;
            this.buttonResetMapping.Click += new System.EventHandler(this.buttonResetMapping_Click);
            // 
            // buttonRemoveUnusedGenres
            // 
            this.buttonRemoveUnusedGenres.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonRemoveUnusedGenres.Name = "buttonRemoveUnusedGenres";
            this.buttonRemoveUnusedGenres.TabIndex = 2;
            this.buttonRemoveUnusedGenres.Text = "Unbenutzte Genres entfernen";
            this.buttonRemoveUnusedGenres.UseVisualStyleBackColor = true;
            this.buttonRemoveUnusedGenres.Click += new System.EventHandler(this.buttonRemoveUnusedGenres_Click);
            // 
            // tabPageSeries
            // 
            this.tabPageSeries.Controls.Add(this.groupBoxEpisodes);
            this.tabPageSeries.Controls.Add(this.groupBoxSeries);
            this.tabPageSeries.Controls.Add(this.panelSeries);
            this.tabPageSeries.Name = "tabPageSeries";
            this.tabPageSeries.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageSeries.TabIndex = 3;
            this.tabPageSeries.Text = "Serien";
            this.tabPageSeries.UseVisualStyleBackColor = true;
            // 
            // groupBoxEpisodes
            // 
            this.groupBoxEpisodes.Controls.Add(this.dataGridViewEpisodes);
            this.groupBoxEpisodes.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBoxEpisodes.Name = "groupBoxEpisodes";
            this.groupBoxEpisodes.TabIndex = 1;
            this.groupBoxEpisodes.TabStop = false;
            this.groupBoxEpisodes.Text = "Folgen";
            // 
            // dataGridViewEpisodes
            // 
            this.dataGridViewEpisodes.AllowUserToAddRows = false;
            this.dataGridViewEpisodes.AllowUserToDeleteRows = false;
            this.dataGridViewEpisodes.AutoGenerateColumns = false;
            this.dataGridViewEpisodes.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.HasMatch,
            this.seasonNumberDataGridViewTextBoxColumn,
            this.episodeNumberDataGridViewTextBoxColumn,
            this.nameDataGridViewTextBoxColumn1,
            this.matchSeriesDataGridViewTextBoxColumn,
            this.matchEpisodeDataGridViewTextBoxColumn,
            this.matchDistanceDataGridViewTextBoxColumn,
            this.imagePathDataGridViewTextBoxColumn});
            this.dataGridViewEpisodes.DataSource = this.bindingSourceEpisodes;
            this.dataGridViewEpisodes.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridViewEpisodes.Name = "dataGridViewEpisodes";
            this.dataGridViewEpisodes.RowHeadersWidth = 20;
            this.dataGridViewEpisodes.TabIndex = 0;
            this.dataGridViewEpisodes.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.dataGridViewEpisodes_CellFormatting);
            // 
            // HasMatch
            // 
            this.HasMatch.DataPropertyName = "HasMatch";
            this.HasMatch.HeaderText = "";
            this.HasMatch.Name = "HasMatch";
            this.HasMatch.ReadOnly = true;
            this.HasMatch.Width = 24;
            // 
            // seasonNumberDataGridViewTextBoxColumn
            // 
            this.seasonNumberDataGridViewTextBoxColumn.DataPropertyName = "SeasonNumber";
            this.seasonNumberDataGridViewTextBoxColumn.HeaderText = "Staffel";
            this.seasonNumberDataGridViewTextBoxColumn.Name = "seasonNumberDataGridViewTextBoxColumn";
            this.seasonNumberDataGridViewTextBoxColumn.Width = 50;
            // 
            // episodeNumberDataGridViewTextBoxColumn
            // 
            this.episodeNumberDataGridViewTextBoxColumn.DataPropertyName = "EpisodeNumber";
            this.episodeNumberDataGridViewTextBoxColumn.HeaderText = "Folge";
            this.episodeNumberDataGridViewTextBoxColumn.Name = "episodeNumberDataGridViewTextBoxColumn";
            this.episodeNumberDataGridViewTextBoxColumn.Width = 50;
            // 
            // nameDataGridViewTextBoxColumn1
            // 
            this.nameDataGridViewTextBoxColumn1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.nameDataGridViewTextBoxColumn1.DataPropertyName = "Name";
            this.nameDataGridViewTextBoxColumn1.HeaderText = "Titel";
            this.nameDataGridViewTextBoxColumn1.Name = "nameDataGridViewTextBoxColumn1";
            // 
            // matchSeriesDataGridViewTextBoxColumn
            // 
            this.matchSeriesDataGridViewTextBoxColumn.DataPropertyName = "TVDBSeries";
            this.matchSeriesDataGridViewTextBoxColumn.HeaderText = "TheTVDB-Serie";
            this.matchSeriesDataGridViewTextBoxColumn.Name = "matchSeriesDataGridViewTextBoxColumn";
            this.matchSeriesDataGridViewTextBoxColumn.Width = 150;
            // 
            // matchEpisodeDataGridViewTextBoxColumn
            // 
            this.matchEpisodeDataGridViewTextBoxColumn.DataPropertyName = "TVDBEpisode";
            this.matchEpisodeDataGridViewTextBoxColumn.HeaderText = "TheTVDB-Folge";
            this.matchEpisodeDataGridViewTextBoxColumn.Name = "matchEpisodeDataGridViewTextBoxColumn";
            this.matchEpisodeDataGridViewTextBoxColumn.Width = 150;
            // 
            // matchDistanceDataGridViewTextBoxColumn
            // 
            this.matchDistanceDataGridViewTextBoxColumn.DataPropertyName = "MatchDistance";
            this.matchDistanceDataGridViewTextBoxColumn.HeaderText = "Abstand";
            this.matchDistanceDataGridViewTextBoxColumn.Name = "matchDistanceDataGridViewTextBoxColumn";
            this.matchDistanceDataGridViewTextBoxColumn.Width = 60;
            // 
            // imagePathDataGridViewTextBoxColumn
            // 
            this.imagePathDataGridViewTextBoxColumn.DataPropertyName = "ImagePath";
            this.imagePathDataGridViewTextBoxColumn.HeaderText = "Bild";
            this.imagePathDataGridViewTextBoxColumn.Name = "imagePathDataGridViewTextBoxColumn";
            this.imagePathDataGridViewTextBoxColumn.Width = 150;
            // 
            // bindingSourceSeries
            // 
            this.bindingSourceSeries.DataSource = typeof(Garrovel.Xmltv.KissCon.Code.Series);
            this.bindingSourceSeries.CurrentChanged += new System.EventHandler(this.bindingSourceSeries_CurrentChanged);
            // 
            // bindingSourceEpisodes
            // 
            this.bindingSourceEpisodes.DataSource = typeof(Garrovel.Xmltv.KissCon.Code.Episode);
            // 
            // groupBoxSeries
            // 
            this.groupBoxSeries.Controls.Add(this.comboBoxSeries);
            this.groupBoxSeries.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupBoxSeries.Name = "groupBoxSeries";
            this.groupBoxSeries.Size = new System.Drawing.Size(886, 56);
            this.groupBoxSeries.TabIndex = 0;
            this.groupBoxSeries.TabStop = false;
            this.groupBoxSeries.Text = "Serie";
            // 
            // comboBoxSeries
            // 
            this.comboBoxSeries.DataSource = this.bindingSourceSeries;
            this.comboBoxSeries.DisplayMember = "Name";
            this.comboBoxSeries.Dock = System.Windows.Forms.DockStyle.Top;
            this.comboBoxSeries.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.comboBoxSeries.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxSeries.ItemHeight = 28;
            this.comboBoxSeries.Name = "comboBoxSeries";
            this.comboBoxSeries.TabIndex = 0;
            this.comboBoxSeries.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.comboBoxSeries_DrawItem);
            // 
            // panelSeries
            // 
            this.panelSeries.Controls.Add(this.buttonSaveCache);
            this.panelSeries.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelSeries.Name = "panelSeries";
            this.panelSeries.Size = new System.Drawing.Size(886, 36);
            this.panelSeries.TabIndex = 2;
            // 
            // buttonSaveCache
            // 
            this.buttonSaveCache.Dock = System.Windows.Forms.DockStyle.Right;
            this.buttonSaveCache.Name = "buttonSaveCache";
            this.buttonSaveCache.Size = new System.Drawing.Size(180, 36);
            this.buttonSaveCache.TabIndex = 0;
            this.buttonSaveCache.Text = "Cache speichern";
            this.buttonSaveCache.UseVisualStyleBackColor = true;
            this.buttonSaveCache.Click += new System.EventHandler(this.buttonSaveCache_Click);
            // 
            // tabPageTvm
            // 
            this.tabPageTvm.Controls.Add(this.splitContainerTvm);
            this.tabPageTvm.Name = "tabPageTvm";
            this.tabPageTvm.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageTvm.TabIndex = 4;
            this.tabPageTvm.Text = "TV Movie";
            this.tabPageTvm.UseVisualStyleBackColor = true;
            // 
            // splitContainerTvm
            // 
            this.splitContainerTvm.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainerTvm.Name = "splitContainerTvm";
            this.splitContainerTvm.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainerTvm.Panel1
            // 
            this.splitContainerTvm.Panel1.Controls.Add(this.dataGridViewTvmCategories);
            this.splitContainerTvm.Panel1.Controls.Add(this.textBoxTvmCategoryFilter);
            // 
            // splitContainerTvm.Panel2
            // 
            this.splitContainerTvm.Panel2.Controls.Add(this.dataGridViewTvmShows);
            this.splitContainerTvm.Size = new System.Drawing.Size(886, 560);
            this.splitContainerTvm.SplitterDistance = 260;
            this.splitContainerTvm.TabIndex = 0;
            // 
            // dataGridViewTvmCategories
            // 
            this.dataGridViewTvmCategories.AllowUserToAddRows = false;
            this.dataGridViewTvmCategories.AllowUserToDeleteRows = false;
            this.dataGridViewTvmCategories.AutoGenerateColumns = false;
            this.dataGridViewTvmCategories.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.genreDataGridViewTextBoxColumn1,
            this.categoriesDataGridViewTextBoxColumn,
            this.Keywords});
            this.dataGridViewTvmCategories.DataSource = this.bindingSourceTvmCategories;
            this.dataGridViewTvmCategories.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridViewTvmCategories.Name = "dataGridViewTvmCategories";
            this.dataGridViewTvmCategories.ReadOnly = true;
            this.dataGridViewTvmCategories.RowHeadersWidth = 20;
            this.dataGridViewTvmCategories.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridViewTvmCategories.TabIndex = 1;
            // 
            // genreDataGridViewTextBoxColumn1
            // 
            this.genreDataGridViewTextBoxColumn1.DataPropertyName = "Genre";
            this.genreDataGridViewTextBoxColumn1.HeaderText = "Genre";
            this.genreDataGridViewTextBoxColumn1.Name = "genreDataGridViewTextBoxColumn1";
            this.genreDataGridViewTextBoxColumn1.Width = 200;
            // 
            // categoriesDataGridViewTextBoxColumn
            // 
            this.categoriesDataGridViewTextBoxColumn.DataPropertyName = "Categories";
            this.categoriesDataGridViewTextBoxColumn.HeaderText = "Kategorien";
            this.categoriesDataGridViewTextBoxColumn.Name = "categoriesDataGridViewTextBoxColumn";
            this.categoriesDataGridViewTextBoxColumn.Width = 250;
            // 
            // Keywords
            // 
            this.Keywords.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.Keywords.DataPropertyName = "Keywords";
            this.Keywords.HeaderText = "Keywords";
            this.Keywords.Name = "Keywords";
            // 
            // bindingSourceTvmCategories
            // 
            this.bindingSourceTvmCategories.DataSource = typeof(Garrovel.Xmltv.KissCon.Code.TvmCategory);
            // 
            // textBoxTvmCategoryFilter
            // 
            this.textBoxTvmCategoryFilter.Dock = System.Windows.Forms.DockStyle.Top;
            this.textBoxTvmCategoryFilter.Name = "textBoxTvmCategoryFilter";
            this.textBoxTvmCategoryFilter.TabIndex = 0;
            this.toolTipManager.SetToolTip(this.textBoxTvmCategoryFilter, "Genres und Keywords filtern");
            this.textBoxTvmCategoryFilter.TextChanged += new System.EventHandler(this.textBoxTvmCategoryFilter_TextChanged);
            // 
            // dataGridViewTvmShows
            // 
            this.dataGridViewTvmShows.AllowUserToAddRows = false;
            this.dataGridViewTvmShows.AllowUserToDeleteRows = false;
            this.dataGridViewTvmShows.AutoGenerateColumns = false;
            this.dataGridViewTvmShows.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.senderKennungDataGridViewTextBoxColumn1,
            this.beginnDataGridViewTextBoxColumn1,
            this.sendungDataGridViewTextBoxColumn1,
            this.originaltitelDataGridViewTextBoxColumn1,
            this.genreDataGridViewTextBoxColumn2,
            this.kategorietextDataGridViewTextBoxColumn1,
            this.keywordsDataGridViewTextBoxColumn1});
            this.dataGridViewTvmShows.DataSource = this.bindingSourceTvmShows;
            this.dataGridViewTvmShows.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridViewTvmShows.Name = "dataGridViewTvmShows";
            this.dataGridViewTvmShows.ReadOnly = true;
            this.dataGridViewTvmShows.RowHeadersWidth = 20;
            this.dataGridViewTvmShows.TabIndex = 0;
            // 
            // senderKennungDataGridViewTextBoxColumn1
            // 
            this.senderKennungDataGridViewTextBoxColumn1.DataPropertyName = "SenderKennung";
            this.senderKennungDataGridViewTextBoxColumn1.HeaderText = "Sender";
            this.senderKennungDataGridViewTextBoxColumn1.Name = "senderKennungDataGridViewTextBoxColumn1";
            // 
            // beginnDataGridViewTextBoxColumn1
            // 
            this.beginnDataGridViewTextBoxColumn1.DataPropertyName = "Beginn";
            this.beginnDataGridViewTextBoxColumn1.HeaderText = "Beginn";
            this.beginnDataGridViewTextBoxColumn1.Name = "beginnDataGridViewTextBoxColumn1";
            // 
            // sendungDataGridViewTextBoxColumn1
            // 
            this.sendungDataGridViewTextBoxColumn1.DataPropertyName = "Sendung";
            this.sendungDataGridViewTextBoxColumn1.HeaderText = "Sendung";
            this.sendungDataGridViewTextBoxColumn1.Name = "sendungDataGridViewTextBoxColumn1";
            this.sendungDataGridViewTextBoxColumn1.Width = 200;
            // 
            // originaltitelDataGridViewTextBoxColumn1
            // 
            this.originaltitelDataGridViewTextBoxColumn1.DataPropertyName = "Originaltitel";
            this.originaltitelDataGridViewTextBoxColumn1.HeaderText = "Originaltitel";
            this.originaltitelDataGridViewTextBoxColumn1.Name = "originaltitelDataGridViewTextBoxColumn1";
            this.originaltitelDataGridViewTextBoxColumn1.Width = 150;
            // 
            // genreDataGridViewTextBoxColumn2
            // 
            this.genreDataGridViewTextBoxColumn2.DataPropertyName = "Genre";
            this.genreDataGridViewTextBoxColumn2.HeaderText = "Genre";
            this.genreDataGridViewTextBoxColumn2.Name = "genreDataGridViewTextBoxColumn2";
            // 
            // kategorietextDataGridViewTextBoxColumn1
            // 
            this.kategorietextDataGridViewTextBoxColumn1.DataPropertyName = "Kategorietext";
            this.kategorietextDataGridViewTextBoxColumn1.HeaderText = "Kategorie";
            this.kategorietextDataGridViewTextBoxColumn1.Name = "kategorietextDataGridViewTextBoxColumn1";
            // 
            // keywordsDataGridViewTextBoxColumn1
            // 
            this.keywordsDataGridViewTextBoxColumn1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.keywordsDataGridViewTextBoxColumn1.DataPropertyName = "Keywords";
            this.keywordsDataGridViewTextBoxColumn1.HeaderText = "Keywords";
            this.keywordsDataGridViewTextBoxColumn1.Name = "keywordsDataGridViewTextBoxColumn1";
            // 
            // bindingSourceTvmShows
            // 
            this.bindingSourceTvmShows.DataSource = this.bindingSourceTvmCategories;
            this.bindingSourceTvmShows.DataMember = "Shows";
            // 
            // tvdatenDataSet
            // 
            this.tvdatenDataSet.DataSetName = "tvdatenDataSet";
            this.tvdatenDataSet.SchemaSerializationMode = System.Data.SchemaSerializationMode.IncludeSchema;
            // 
            // tableAdapterManager
            // 
            this.tableAdapterManager.SenderTableAdapter = this.senderTableAdapter;
            this.tableAdapterManager.TVDatenTableAdapter = this.tVDatenTableAdapter;
            // 
            // backgroundWorkerTransform
            // 
            this.backgroundWorkerTransform.WorkerReportsProgress = true;
            this.backgroundWorkerTransform.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorkerTransform_DoWork);
            this.backgroundWorkerTransform.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.backgroundWorkerTransform_ProgressChanged);
            this.backgroundWorkerTransform.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorkerTransform_RunWorkerCompleted);
            // 
            // openFileDialogSeriesMapping
            // 
            this.openFileDialogSeriesMapping.Filter = "XML-Dateien (*.xml)|*.xml|Alle Dateien (*.*)|*.*";
            this.openFileDialogSeriesMapping.Title = "Serien-Mapping importieren";
            // 
            // FormCon
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(900, 600);
            this.Controls.Add(this.tabControlMain);
            this.MinimumSize = new System.Drawing.Size(640, 400);
            this.Name = "FormCon";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "KissCon";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormCon_FormClosing);
            this.Load += new System.EventHandler(this.FormCon_Load);
            this.tabControlMain.ResumeLayout(false);
            this.tabPageConverter.ResumeLayout(false);
            this.tabPageConverter.PerformLayout();
            this.panelConverter.ResumeLayout(false);
            this.tabPageConfig.ResumeLayout(false);
            this.tableLayoutPanelSettingsMode.ResumeLayout(false);
            this.tableLayoutPanelConfigCommands.ResumeLayout(false);
            this.tabPageMapping.ResumeLayout(false);
            this.splitContainerMapping.Panel1.ResumeLayout(false);
            this.splitContainerMapping.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerMapping)).EndInit();
            this.splitContainerMapping.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewEitGenre)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSourceCategory)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSourceEitGenres)).EndInit();
            this.panelCategoryFilter.ResumeLayout(false);
            this.panelCategoryFilter.PerformLayout();
            this.splitContainerShows.Panel1.ResumeLayout(false);
            this.splitContainerShows.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerShows)).EndInit();
            this.splitContainerShows.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewShows)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSourceShows)).EndInit();
            this.panelShowFilter.ResumeLayout(false);
            this.panelShowFilter.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewShowCategories)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSourceAirTimes)).EndInit();
            this.tableLayoutPanelMappingCommands.ResumeLayout(false);
            this.tabPageSeries.ResumeLayout(false);
            this.groupBoxEpisodes.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewEpisodes)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSourceSeries)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSourceEpisodes)).EndInit();
            this.groupBoxSeries.ResumeLayout(false);
            this.panelSeries.ResumeLayout(false);
            this.tabPageTvm.ResumeLayout(false);
            this.splitContainerTvm.Panel1.ResumeLayout(false);
            this.splitContainerTvm.Panel1.PerformLayout();
            this.splitContainerTvm.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerTvm)).EndInit();
            this.splitContainerTvm.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewTvmCategories)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSourceTvmCategories)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewTvmShows)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSourceTvmShows)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tvdatenDataSet)).EndInit();
            this.ResumeLayout(false);

        }
    }
}
