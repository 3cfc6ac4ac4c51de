// Stand-in for China Mobile's game-centre SDK (CMGC) plug-in: no payment is made, so a bill is
// answered unpaid unless a test's own call sets PayForTests; the exit dialog counts as confirmed.
using System;
using UnityEngine;

namespace Octopus.Android.CMGC
{
    public class CMGCAndroid
    {
        private static readonly CMGCAndroid instance = new CMGCAndroid();

        public static CMGCAndroid Instance
        {
            get { return instance; }
        }

        public event Action<string, string, string> OnBillingResultEvent;

        /// <summary>
        /// The music setting of the SDK's game centre; on by default.
        /// </summary>
        public bool MusicEnabled { get; set; } = true;

        /// <summary>
        /// Only a test's own call may set this.
        /// </summary>
        public bool PayForTests { get; set; }

        public bool IsMusicEnabled()
        {
            return MusicEnabled;
        }

        public void DoBillingWithUI(string payCode, bool repeated, string orderId)
        {
            if (OnBillingResultEvent != null)
            {
                OnBillingResultEvent(PayForTests ? "1" : "2", payCode, orderId);
            }
        }

        public void ExitWithUI()
        {
            Application.Quit();
        }

        public static string GenerateOrderId()
        {
            return Guid.NewGuid().ToString("N");
        }
    }
}
