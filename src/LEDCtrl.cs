/*
 * Builds a small WinForms panel that reads and sets a module's LED mode through the CIO object
 * passed in and AIProtocol calls. The constructor records the assembly name and version, builds
 * the controls, and then InitUI fills the mode list by module ID, protocol and firmware. InitUI
 * then loads the current state with GetLEDMode. Changing either combo box writes the mode and
 * format with SetLEDMode and then reads them back, so the screen shows what the module reports.
 * The activated flag is cleared while code sets selections, so those changes do not trigger a
 * write.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace LANNOTRA
{
	public class LEDCtrl : System.Windows.Forms.UserControl
	{
		/// <summary> 
		/// 設計工具所需的變數。
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.ComboBox cboLEDMode;
		private System.Windows.Forms.Label lbLEDMode;
		private System.Windows.Forms.Label lbLEDData;
		private System.Windows.Forms.TextBox txtLED;
		private System.Windows.Forms.Button btnLEDWrite;
		private System.Windows.Forms.Label lbLEDFormat;
		private System.Windows.Forms.ComboBox cboLedFormat;
		
		private CIO gIO;
		/// <summary>
		/// False until InitUI finishes and during each GetLEDMode, so the SelectedIndexChanged
		/// handlers ignore selections made by code.
		/// </summary>
		private bool activated = false;
		private bool OffLineFlag=false;

		//Information For ServicePack
		public string assemName = "";
		public string assemVer = "";
		public string protoVer = "";
		

		/// <summary>
		/// InitUI must run after InitializeComponent, because it adds items to and resizes controls
		/// created there.
		/// </summary>
		public LEDCtrl(CIO io, bool ifOffline)
		{
			System.Reflection.Assembly assem = System.Reflection.Assembly.GetExecutingAssembly();
			System.Reflection.AssemblyName an = assem.GetName();
			assemName = an.Name;
			assemVer = an.Version.ToString();

			gIO = io;
			OffLineFlag = ifOffline;
			InitializeComponent();
			InitUI();

		}

		/// <summary> 
		/// 清除任何使用中的資源。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region 元件設計工具產生的程式碼
		/// <summary> 
		/// 此為設計工具支援所需的方法 - 請勿使用程式碼編輯器修改
		/// 這個方法的內容。
		/// </summary>
		private void InitializeComponent()
		{
			this.cboLEDMode = new System.Windows.Forms.ComboBox();
			this.lbLEDMode = new System.Windows.Forms.Label();
			this.lbLEDData = new System.Windows.Forms.Label();
			this.txtLED = new System.Windows.Forms.TextBox();
			this.btnLEDWrite = new System.Windows.Forms.Button();
			this.lbLEDFormat = new System.Windows.Forms.Label();
			this.cboLedFormat = new System.Windows.Forms.ComboBox();
			this.SuspendLayout();
			// 
			// cboLEDMode
			// 
			this.cboLEDMode.Location = new System.Drawing.Point(16, 33);
			this.cboLEDMode.Name = "cboLEDMode";
			this.cboLEDMode.Size = new System.Drawing.Size(112, 23);
			this.cboLEDMode.TabIndex = 0;
			this.cboLEDMode.SelectedIndexChanged += new System.EventHandler(this.cboLEDMode_SelectedIndexChanged);
			// 
			// lbLEDMode
			// 
			this.lbLEDMode.Location = new System.Drawing.Point(20, 10);
			this.lbLEDMode.Name = "lbLEDMode";
			this.lbLEDMode.Size = new System.Drawing.Size(112, 18);
			this.lbLEDMode.Text = "LED Operation";
			// 
			// lbLEDData
			// 
			this.lbLEDData.Location = new System.Drawing.Point(138, 10);
			this.lbLEDData.Name = "lbLEDData";
			this.lbLEDData.Size = new System.Drawing.Size(75, 18);
			this.lbLEDData.Text = "LED Data";
			// 
			// txtLED
			// 
			this.txtLED.Location = new System.Drawing.Point(134, 33);
			this.txtLED.Name = "txtLED";
			this.txtLED.Size = new System.Drawing.Size(99, 23);
			this.txtLED.TabIndex = 4;
			this.txtLED.Text = "+1.2345";
			// 
			// btnLEDWrite
			// 
			this.btnLEDWrite.Location = new System.Drawing.Point(249, 32);
			this.btnLEDWrite.Name = "btnLEDWrite";
			this.btnLEDWrite.Size = new System.Drawing.Size(108, 23);
			this.btnLEDWrite.TabIndex = 5;
			this.btnLEDWrite.Text = "Write LED Data";
			this.btnLEDWrite.Click += new System.EventHandler(this.btnLEDWrite_Click);
			// 
			// lbLEDFormat
			// 
			this.lbLEDFormat.Location = new System.Drawing.Point(372, 10);
			this.lbLEDFormat.Name = "lbLEDFormat";
			this.lbLEDFormat.Size = new System.Drawing.Size(79, 18);
			this.lbLEDFormat.Text = "Data Format";
			// 
			// cboLedFormat
			// 
			this.cboLedFormat.Items.Add("Engineering");
			this.cboLedFormat.Items.Add("Percent");
			this.cboLedFormat.Items.Add("2\'s Complement");
			this.cboLedFormat.Items.Add("Ohms");
			this.cboLedFormat.Location = new System.Drawing.Point(363, 32);
			this.cboLedFormat.Name = "cboLedFormat";
			this.cboLedFormat.Size = new System.Drawing.Size(122, 23);
			this.cboLedFormat.TabIndex = 9;
			this.cboLedFormat.SelectedIndexChanged += new System.EventHandler(this.cboLedFormat_SelectedIndexChanged);
			// 
			// LEDCtrl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.lbLEDFormat);
			this.Controls.Add(this.cboLedFormat);
			this.Controls.Add(this.btnLEDWrite);
			this.Controls.Add(this.txtLED);
			this.Controls.Add(this.lbLEDData);
			this.Controls.Add(this.lbLEDMode);
			this.Controls.Add(this.cboLEDMode);
			this.Name = "LEDCtrl";
			this.Size = new System.Drawing.Size(488, 65);
			this.ResumeLayout(false);

		}
		#endregion

		private void InitUI()
		{
			if (ID == "7033D")
			{
				if(gIO.useProtocol > 0)
				{
					if(Firmware >= 45569)
					{
						cboLEDMode.Items.Add("CH:0");
						cboLEDMode.Items.Add("CH:1");
						cboLEDMode.Items.Add("CH:2");
						cboLEDMode.Items.Add("3 Channel in turn");
					}
					else
					{
						cboLEDMode.Items.Add("CH:0");
						cboLEDMode.Items.Add("CH:1");
						cboLEDMode.Items.Add("CH:2");
					}
				}
				else 
				{
					if(Firmware >= 45569)
					{
						cboLEDMode.Items.Add("CH:0");
						cboLEDMode.Items.Add("CH:1");
						cboLEDMode.Items.Add("CH:2");
						cboLEDMode.Items.Add("Host Control");
						cboLEDMode.Items.Add("3 Channel in turn");
					}
					else
					{
						cboLEDMode.Items.Add("CH:0");
						cboLEDMode.Items.Add("CH:1");
						cboLEDMode.Items.Add("CH:2");
						cboLEDMode.Items.Add("Host Control");
					}
				}

				if(gIO.useProtocol > 0)
				{
					lbLEDFormat.Left = lbLEDData.Left;
					cboLedFormat.Left = lbLEDData.Left;
					
					lbLEDData.Visible = false;
					txtLED.Visible = false;
					btnLEDWrite.Visible = false;
				}
				else
				{
					lbLEDFormat.Visible = false;
					cboLedFormat.Visible = false;

					// Trims the panel to end just past the write button, at 249 + 108 + 5 = 362
					// pixels, which hides the format controls to its right.
					this.Width = this.btnLEDWrite.Left + this.btnLEDWrite.Width + 5;
				}
			}
			else
			{
				
				cboLEDMode.Items.Add("Module Control");
				cboLEDMode.Items.Add("Host Control");

				this.Width = this.btnLEDWrite.Left + this.btnLEDWrite.Width + 5;
			}

			GetLEDMode();

			if (gIO.module.autoConfig && !OffLineFlag  && !gIO.isOffline)
			{
		     	this.cboLedFormat.Enabled  = false;
				this.cboLEDMode.Enabled = false;
			}

			// IndexOf returns -1 when the ID has no D and 0 when the ID starts with D; both cases
			// disable the whole panel.
			if(gIO.module.ID.IndexOf("D")<=0)
				this.Enabled = false;
			activated = true;
		}
		private short SetLEDMode(short mode, short ledFormat)
		{
			CmdDebug cd = new CmdDebug("SetLEDMode");

			return AIProtocol.SetLEDMode(gIO, ref cd, mode, ledFormat);
			
		}
		private short GetLEDMode()
		{
			short mode = 0;
			short ledFormat = 0;
			short ret = 0;
			
			CmdDebug cd = new CmdDebug("GetLEDMode");
			
			// Cleared before setting SelectedIndex below, which raises SelectedIndexChanged;
			// without this the handlers would write the value straight back to the module.
			activated = false;

			ret = AIProtocol.GetLEDMode(gIO, ref cd, ref mode, ref ledFormat);
			
			if(ID.IndexOf("7033") >= 0)
			{
				if(gIO.useProtocol > 0)
				{
					cboLedFormat.SelectedIndex = ledFormat;
					
					// Mode 4 is shown at list index 3, the fourth entry, which InitUI adds as "3
					// Channel in turn"; modes 0 to 2 map directly to the channel entries.
					if(mode == 4)
					{
						cboLEDMode.SelectedIndex = 3;
					}
					else
					{
						cboLEDMode.SelectedIndex = mode;
					}
				}
				else
				{
					cboLEDMode.SelectedIndex = mode;

					// In the list used without a protocol, index 3 is "Host Control", and that is
					// the only mode in which the write button is enabled.
					if(mode == 3)
					{
						btnLEDWrite.Enabled = true;
					}
					else
					{
						btnLEDWrite.Enabled = false;
					}
				}
			}
			else
			{
				// Other modules report 1-based modes: mode 1 selects index 0, "Module Control",
				// and disables writing, while mode 2 selects "Host Control".
				cboLEDMode.SelectedIndex = mode-1;

				if(mode == 1)
				{
					btnLEDWrite.Enabled = false;
				}
				else
				{
                    btnLEDWrite.Enabled = true;
				}
			}

			activated = true;
			return ret;			
		}
		private short SetLEDData(string data)
		{
			CmdDebug cd = new CmdDebug("SetLEDData");
			
			return AIProtocol.SetLEDData(gIO, ref cd, data);
						
		}

	
		private void cboLEDMode_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (activated == false) return;

			if(ID.IndexOf("7033") >= 0)
			{
				if(gIO.useProtocol > 0)
				{
					short tempFormat = (short)cboLedFormat.SelectedIndex;
					short tempMode = 0;
					
					// Reverses GetLEDMode's mapping, so list index 3 is sent as mode 4.
					if(cboLEDMode.SelectedIndex == 3)
					{
						tempMode = 4;
					}
					else
					{
						tempMode = (short)cboLEDMode.SelectedIndex;
					}

					SetLEDMode(tempMode, tempFormat);
				}
				else
				{
					SetLEDMode((short)cboLEDMode.SelectedIndex,0);
				}
			}
			else
			{
				SetLEDMode((short)(cboLEDMode.SelectedIndex+1),0);
			}

			// Reads back so the selection and the write button reflect the mode the module
			// reports.
			GetLEDMode();
		}

		private void btnLEDWrite_Click(object sender, System.EventArgs e)
		{
			SetLEDData(txtLED.Text);
		}

		public int Firmware
		{
			get {return Utility.ToFirmware(gIO.module.Firmware);}
		}
		public string ID
		{
			get{return gIO.module.ID;}
		}

		/// <summary>
		/// Sends the format together with the current mode, using the same index 3 to mode 4
		/// mapping as the mode handler.
		/// </summary>
		private void cboLedFormat_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (activated == false) return;
			
			short tempFormat = (short)cboLedFormat.SelectedIndex;
			short tempMode = 0;
					
			if(cboLEDMode.SelectedIndex == 3)
			{
				tempMode = 4;
			}
			else
			{
				tempMode = (short)cboLEDMode.SelectedIndex;
			}
			
			SetLEDMode(tempMode, tempFormat);

			GetLEDMode();
		}
	}
}
