/*
 * Drives a four-page help wizard in which m_iStep holds the current page from 1 to 4 and each
 * StepNVisibility shows only its own page. The constructor, Next and Back all go through SetStep.
 * SetStep clamps the step, raises change notices for the old and new page, and updates the Next
 * caption, Back enablement and Skip visibility. Next on the last page, Skip and Cancel each call
 * the owner's close callback with false.
 */
using System;

using LangEx;

namespace OLToolbox.Layers.Explanation
{
	class RebuildIndexHelpWndVM : ViewModel
	{
		private const string MODULENAME = ".RebuildIndexHelpWndVM";

		/// <summary>
		/// Supplied by the owner; every path in this class passes false to it.
		/// </summary>
		private Action<bool>	Close;

		public RebuildIndexHelpSection LangSection
		{
			get
			{
				return Globals.Lang.RebuildIndexHelp;
			}
		}

		public System.Windows.Visibility	Step1Visibility
		{
			get
			{
				return (m_iStep != 1 ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible);
			}
		}

		public System.Windows.Visibility	Step2Visibility
		{
			get
			{
				return (m_iStep != 2 ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible);
			}
		}

		public System.Windows.Visibility	Step3Visibility
		{
			get
			{
				return (m_iStep != 3 ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible);
			}
		}

		public System.Windows.Visibility	Step4Visibility
		{
			get
			{
				return (m_iStep != 4 ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible);
			}
		}

		public RelayCommand IndexingOptionsCommand { get; private set; }

		public RelayCommand NextCommand { get; private set; }

		private string	m_sNext;

		public string NextText
		{
			get
			{
				return m_sNext;
			}
			private set
			{
				if (m_sNext != value)
				{
					m_sNext = value;
					OnPropertyChanged("NextText");
				}
			}
		}

		public RelayCommand BackCommand { get; private set; }

		private bool	m_bBack;

		public bool BackEnabled
		{
			get
			{
				return m_bBack;
			}
			private set
			{
				if (m_bBack != value)
				{
					m_bBack = value;
					OnPropertyChanged("BackEnabled");
				}
			}
		}

		public RelayCommand SkipCommand { get; private set; }

		private System.Windows.Visibility	m_vSkip;

		public System.Windows.Visibility SkipVisibility
		{
			get
			{
				return m_vSkip;
			}
			private set
			{
				if (m_vSkip != value)
				{
					m_vSkip = value;
					OnPropertyChanged("SkipVisibility");
				}
			}
		}

		public RelayCommand CancelCommand { get; private set; }

		private int	m_iStep = 1;

		public RebuildIndexHelpWndVM(Action<bool> close
			)
		{
			Close = close;

			IndexingOptionsCommand = new RelayCommand(IndexingOptions);
			NextCommand = new RelayCommand(Next);
			BackCommand = new RelayCommand(Back);
			SkipCommand = new RelayCommand(Skip);
			CancelCommand = new RelayCommand(Cancel);
			// Forced because m_iStep already starts at 1, so an unforced call would change nothing
			// and would leave NextText unset.
			SetStep(1, bForce:true);
		}

		private void Next(Object o)
		{
			if (m_iStep < 4)
			{
				SetStep(m_iStep + 1);
			}
			else
			{
				Close(false);
			}
		}

		/// <summary>
		/// On step 1 the request for step 0 is clamped back to 1, so nothing changes.
		/// </summary>
		private void Back(Object o)
		{
			SetStep(m_iStep - 1);
		}

		private void Skip(Object o)
		{
			Close(false);
		}

		private void Cancel(Object o)
		{
			Close(false);
		}

		private void IndexingOptions(Object o)
		{
			Layer3VM.ShowIndexingOptions();
		}
		
		private void SetStep(int iStep, bool bForce = false)
		{
			if (iStep < 1)
			{
				iStep = 1;
			}

			if (iStep > 4)
			{
				iStep = 4;
			}

			// Raising notices for both the old and the new page lets the view collapse the page
			// being left and show the new one. On a forced call with no change, both notices name
			// the same page.
			if ((m_iStep != iStep) || bForce)
			{
				int	iOldStep = m_iStep;
				m_iStep = iStep;
				OnPropertyChanged("Step" + iOldStep + "Visibility");
				OnPropertyChanged("Step" + m_iStep + "Visibility");
				NextText = (m_iStep == 4 ? LangSection.FINISH : LangSection.NEXT);
				BackEnabled = (m_iStep != 1);
				// Hidden rather than Collapsed keeps the Skip button's layout space on the last
				// page.
				SkipVisibility = (m_iStep == 4 ? System.Windows.Visibility.Hidden : System.Windows.Visibility.Visible);
			}
		}
	}
}
