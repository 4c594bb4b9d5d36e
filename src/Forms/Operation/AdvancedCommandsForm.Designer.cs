namespace BTool.Forms.Operation
{
    partial class AdvancedCommandsForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AdvancedCommandsForm));
            this.plAdvanceCommands = new System.Windows.Forms.Panel();
            this.scTreeGrid = new System.Windows.Forms.SplitContainer();
            this.tvAdvCmdList = new System.Windows.Forms.TreeView();
            this.pgAdvCmds = new System.Windows.Forms.PropertyGrid();
            this.btnSendCommand = new System.Windows.Forms.Button();
            this.cmsAdvTab = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.tsmiSendAdvCmd = new System.Windows.Forms.ToolStripMenuItem();
            this.plAdvanceCommands.SuspendLayout();
            this.scTreeGrid.Panel1.SuspendLayout();
            this.scTreeGrid.Panel2.SuspendLayout();
            this.scTreeGrid.SuspendLayout();
            this.cmsAdvTab.SuspendLayout();
            this.SuspendLayout();
            // 
            // plAdvanceCommands
            // 
            this.plAdvanceCommands.AutoScroll = true;
            this.plAdvanceCommands.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.plAdvanceCommands.Controls.Add(this.scTreeGrid);
            this.plAdvanceCommands.Controls.Add(this.btnSendCommand);
            this.plAdvanceCommands.Dock = System.Windows.Forms.DockStyle.Fill;
            this.plAdvanceCommands.Location = new System.Drawing.Point(0, 0);
            this.plAdvanceCommands.Name = "plAdvanceCommands";
            this.plAdvanceCommands.Size = new System.Drawing.Size(400, 574);
            this.plAdvanceCommands.TabIndex = 0;
            // 
            // scTreeGrid
            // 
            this.scTreeGrid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.scTreeGrid.Location = new System.Drawing.Point(0, 0);
            this.scTreeGrid.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.scTreeGrid.Name = "scTreeGrid";
            this.scTreeGrid.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // scTreeGrid.Panel1
            // 
            this.scTreeGrid.Panel1.Controls.Add(this.tvAdvCmdList);
            // 
            // scTreeGrid.Panel2
            // 
            this.scTreeGrid.Panel2.Controls.Add(this.pgAdvCmds);
            this.scTreeGrid.Size = new System.Drawing.Size(396, 520);
            this.scTreeGrid.SplitterDistance = 260;
            this.scTreeGrid.SplitterWidth = 3;
            this.scTreeGrid.TabIndex = 2;
            // 
            // tvAdvCmdList
            // 
            this.tvAdvCmdList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tvAdvCmdList.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tvAdvCmdList.HideSelection = false;
            this.tvAdvCmdList.Location = new System.Drawing.Point(0, 0);
            this.tvAdvCmdList.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.tvAdvCmdList.Name = "tvAdvCmdList";
            this.tvAdvCmdList.Size = new System.Drawing.Size(396, 260);
            this.tvAdvCmdList.TabIndex = 0;
            this.tvAdvCmdList.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvAdvCmdList_AfterSelect);
            this.tvAdvCmdList.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.tvAdvCmdList_NodeMouseClick);
            this.tvAdvCmdList.DoubleClick += new System.EventHandler(this.tvAdvCmdList_DoubleClick);
            // 
            // pgAdvCmds
            // 
            this.pgAdvCmds.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pgAdvCmds.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.pgAdvCmds.Location = new System.Drawing.Point(0, 0);
            this.pgAdvCmds.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.pgAdvCmds.Name = "pgAdvCmds";
            this.pgAdvCmds.PropertySort = System.Windows.Forms.PropertySort.NoSort;
            this.pgAdvCmds.Size = new System.Drawing.Size(396, 257);
            this.pgAdvCmds.TabIndex = 0;
            this.pgAdvCmds.ToolbarVisible = false;
            this.pgAdvCmds.Layout += new System.Windows.Forms.LayoutEventHandler(this.pgAdvCmds_Layout);
            // 
            // btnSendCommand
            // 
            this.btnSendCommand.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.btnSendCommand.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnSendCommand.Location = new System.Drawing.Point(149, 537);
            this.btnSendCommand.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.btnSendCommand.Name = "btnSendCommand";
            this.btnSendCommand.Size = new System.Drawing.Size(97, 23);
            this.btnSendCommand.TabIndex = 100;
            this.btnSendCommand.Text = "Send Command";
            this.btnSendCommand.UseVisualStyleBackColor = true;
            this.btnSendCommand.Click += new System.EventHandler(this.btnSendCommand_Click);
            // 
            // cmsAdvTab
            // 
            this.cmsAdvTab.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiSendAdvCmd});
            this.cmsAdvTab.Name = "cmsAdvTab";
            this.cmsAdvTab.Size = new System.Drawing.Size(101, 26);
            // 
            // tsmiSendAdvCmd
            // 
            this.tsmiSendAdvCmd.Name = "tsmiSendAdvCmd";
            this.tsmiSendAdvCmd.Size = new System.Drawing.Size(100, 22);
            this.tsmiSendAdvCmd.Text = "Send";
            this.tsmiSendAdvCmd.Click += new System.EventHandler(this.tsmiSendAdvCmd_Click);
            // 
            // AdvancedCommandsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(400, 574);
            this.Controls.Add(this.plAdvanceCommands);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "AdvancedCommandsForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Advanced Commands";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.AdvancedCommandsForm_FormClosing);
            this.Load += new System.EventHandler(this.AdvancedCommandsForm_Load);
            this.plAdvanceCommands.ResumeLayout(false);
            this.scTreeGrid.Panel1.ResumeLayout(false);
            this.scTreeGrid.Panel2.ResumeLayout(false);
            this.scTreeGrid.ResumeLayout(false);
            this.cmsAdvTab.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel plAdvanceCommands;
        private System.Windows.Forms.SplitContainer scTreeGrid;
        private System.Windows.Forms.TreeView tvAdvCmdList;
        private System.Windows.Forms.PropertyGrid pgAdvCmds;
        private System.Windows.Forms.Button btnSendCommand;
        private System.Windows.Forms.ContextMenuStrip cmsAdvTab;
        private System.Windows.Forms.ToolStripMenuItem tsmiSendAdvCmd;
    }
}
