/*
 * Entry point for the I2C controller tool. It parses the product group from the command line,
 * prepares culture, dialogs and program settings, and checks the feature licence. If the licence
 * is present, it asks the user to pick an SCDC controller and runs the main form with that
 * controller. Otherwise it shows a no-licence dialog and exits.
 */
using System;
using System.Windows.Forms;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Instruments.Hdmi;
using TelbeRen.ValiFrame.UserInterface;

namespace HdmiI2CController
{
    public static class Program
    {
        /// <summary>
        /// Takes the product group (ValiFrameK0 or ValiFrameK1) from the command line.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            // At least one argument is required, since args[0] is read without a length check.
            Start(VFUtilities.ParseEnum<ProductGroupE>(args[0]), args);
        }

        public static void Start(ProductGroupE productGroup, string[] args)
        { 
           VFCulture.SetCultureEnglishOnCurrentThread();

            // The interaction service must be registered before the licence check, because the
            // no-licence branch shows its dialog through Services.UserInteraction.
            Services.RegisterUserInteraction(new VisualUserInteraction());

            // Visual styles and text rendering must be set before any form is created, here both
            // the chooser dialog and the main form.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            AssociateProgramInformation(productGroup);

            if (VFFeatureManager.Instance.FeatureAvailable(VFFeatureE.HdmiPhy_DT_Scdc))
            {
                Application.Run(new I2CControllerForm(UserSelectScdcConrtoller()));
            }
            else
            {
                // Application.Run has not been called on this path, so Exit ends no message loop
                // and Start just returns.
                Services.UserInteraction.ShowNoLicenseDialog();
                Application.Exit();
            }
        }

        private static void AssociateProgramInformation(ProductGroupE productGroup)
        {
            // The resource name follows the product group, so ValiFrameK1 loads
            // "HdmiI2CController.HdmiPhyI2cControllerValiFrameK1.json".
            var productConfiguration =
                ProductConfiguration.FromJsonString(
                    VFUtilities.GetStringFromEmbeddedResource($"HdmiI2CController.HdmiPhyI2cController{productGroup}.json"));

            ProgramInformation.ProgramType = ProgramTypeE.I2CController;
            ProgramInformation.Setup(productConfiguration);
        }

        private static HdmiScdcSystem UserSelectScdcConrtoller()
        {
            var myForm = new Form();
            myForm.SuspendLayout();
            myForm.ControlBox = false;
            myForm.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            myForm.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            myForm.ClientSize = new System.Drawing.Size(220, 75);
            myForm.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            myForm.MaximizeBox = false;
            myForm.MinimizeBox = false;
            myForm.ShowInTaskbar = true;
            myForm.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            myForm.Text = "Choose SCDC Controller";
            myForm.AutoScaleMode = AutoScaleMode.None;

            var comboBox = new ComboBox();
            comboBox.Location = new System.Drawing.Point(10, 10);
            comboBox.Size = new System.Drawing.Size(200, 20);
            comboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            comboBox.Items.Add("Aardwark SCDC Controller");
            comboBox.Items.Add("Allion SCDC Controller");
            // DropDownList with index 0 preselected keeps SelectedIndex at 0 or 1, so the check
            // below has a defined choice.
            comboBox.SelectedIndex = 0;

            var myButton = new Button();
            myButton.Text = @"&OK";
            myButton.Location = new System.Drawing.Point(135, 40);
            myButton.Size = new System.Drawing.Size(75, 25);
            myButton.Click += (sender, e) =>
            {
                myForm.Close();
            };

            myForm.Controls.Add(comboBox);
            myForm.Controls.Add(myButton);
            myForm.AcceptButton = myButton;
            myForm.ResumeLayout(true);
            // ShowDialog blocks until the form closes, and the combo box choice is read only after
            // that.
            myForm.ShowDialog();

            HdmiScdcSystem hdmiScdcController;
            // Index 0 maps to the first listed controller. Any other index maps to the second.
            if (comboBox.SelectedIndex == 0)
                hdmiScdcController = new TotalPhaseAardvarkScdcSystem();
            else
                hdmiScdcController = new AllionScdcSystem();

            return hdmiScdcController;
        }
    }
}
