/*
 * Drives the advanced-commands tab of a device window against a FakePort and checks which bytes
 * reach the port. WithTab builds the window, shows it, brings the tab holding the advanced
 * commands form to the front, finds the command tree and the send button by control name, runs the
 * test body, and closes the window even when an assertion fails. The tests cover one selected
 * entry sent through the button, a direct Send for every tree entry, and sends that must be
 * refused. The "UI" collection keeps these tests from running in parallel with the other UI test
 * classes.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace BTool.Tests
{
    [Collection("UI")]
    public class AdvancedCommandsTests
    {
        /// <summary>
        /// Depth-first search that checks each node before its children and returns the first node
        /// whose Text matches exactly, or null when no node in the whole tree matches.
        /// </summary>
        private static TreeNode FindNode(TreeNodeCollection nodes, string text)
        {
            foreach (TreeNode node in nodes)
            {
                if (node.Text == text)
                {
                    return node;
                }
                TreeNode found = FindNode(node.Nodes, text);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        private static void WithTab(Action<Forms.DeviceForm, FakePort, TreeView, Button> test)
        {
            FakePort port = new FakePort();
            Forms.DeviceForm devForm = new Forms.DeviceForm("test", port);
            try
            {
                devForm.Show();
                // The form's parent is cast to a TabPage and that page's parent to a TabControl,
                // so a different layout would throw here rather than fail an assertion.
                TabPage tabPage = (TabPage)devForm.advancedCommandsForm.Parent;
                ((TabControl)tabPage.Parent).SelectedTab = tabPage;
                // Lets the window handle the messages queued by Show and by the tab change before
                // its controls are looked up.
                Application.DoEvents();
                // Find with searchAllChildren true also searches nested controls; indexing [0]
                // throws if no control has that name.
                TreeView tree = (TreeView)devForm.advancedCommandsForm.Controls.Find("tvAdvCmdList", true)[0];
                Button send = (Button)devForm.advancedCommandsForm.Controls.Find("btnSendCommand", true)[0];
                test(devForm, port, tree, send);
            }
            finally
            {
                devForm.Close();
            }
        }

        [Fact]
        public void SelectedEntryIsSentFromTheTab()
        {
            WithTab((devForm, port, tree, send) =>
            {
                devForm.ATT_ReadReq.connHandle = 0x0001;
                devForm.ATT_ReadReq.handle = 0x0025;
                tree.SelectedNode = FindNode(tree.Nodes, devForm.ATT_ReadReq.cmdName);
                send.PerformClick();
                // Type 0x01, the opcode LSB first, payload length 4, then connHandle 0x0001 and
                // handle 0x0025, each LSB first.
                byte[] expected = { 0x01, (byte)devForm.ATT_ReadReq.opCodeValue, (byte)(devForm.ATT_ReadReq.opCodeValue >> 8), 0x04, 0x01, 0x00, 0x25, 0x00 };
                // The packet is written by the transmit thread, so the test polls until at least
                // the whole packet has arrived before comparing.
                Assert.True(TestSupport.WaitFor(() => port.Written().Length >= expected.Length));
                Assert.Equal(expected, port.Written());
            });
        }

        [Fact]
        public void EveryTreeEntryHasASendThatBuildsItsPacket()
        {
            WithTab((devForm, port, tree, send) =>
            {
                int entries = 0;
                foreach (TreeNode group in tree.Nodes)
                {
                    // Only the direct children of each top-level group are checked; children
                    // without a Tag and the UTIL_ForceBoot entry are skipped.
                    foreach (TreeNode node in group.Nodes.Cast<TreeNode>().Where(n => n.Tag != null && n.Text != "UTIL_ForceBoot"))
                    {
                        // Looks for a SendCmds.Send overload whose parameter is exactly the Tag's
                        // runtime type; the entry name becomes the failure message.
                        var method = typeof(SendCmds).GetMethod("Send", new[] { node.Tag.GetType() });
                        Assert.True(method != null, node.Text);
                        // Each Send must return true and open no message box.
                        int boxes = TestSupport.ClosingMsgBoxes(() => Assert.True((bool)method.Invoke(devForm.sendCmds, new[] { node.Tag }), node.Text));
                        Assert.True(boxes == 0, node.Text);
                        entries++;
                    }
                }
                // Keeps the test from passing when the tree or the filter yields almost no
                // entries.
                Assert.True(entries > 150);
                // Waits with a longer limit for every queued packet to leave the transmit queue
                // before the window is closed.
                Assert.True(TestSupport.WaitFor(() => devForm.threadMgr.txDataOut.dataQ.Count == 0, 10000));
            });
        }

        [Fact]
        public void SendWithNothingSelectedOrABadAddressSendsNothing()
        {
            WithTab((devForm, port, tree, send) =>
            {
                tree.SelectedNode = null;
                // With no entry selected, the button shows exactly one message box.
                Assert.Equal(1, TestSupport.ClosingMsgBoxes(send.PerformClick));
                devForm.HCIExt_SetBDADDRCmd.bleDevAddr = "11:22:33:44:55:ZZ";
                tree.SelectedNode = FindNode(tree.Nodes, devForm.HCIExt_SetBDADDRCmd.cmdName);
                // "ZZ" is not a hex byte, so the address is refused with one message box.
                Assert.Equal(1, TestSupport.ClosingMsgBoxes(send.PerformClick));
                // The pause gives the transmit thread time to write anything that had been queued,
                // so the empty-port check is meaningful.
                System.Threading.Thread.Sleep(200);
                Assert.Empty(port.Written());
            });
        }
    }
}
