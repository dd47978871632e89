/*
 * Backs the products window with four fixed groups of product view models. Each one is created for
 * EWnd.Products and kept in insertion order. The class also exposes feedback and contact-us links
 * whose commands pass straight through to MainWndVM.
 */
using System.Collections.ObjectModel;


namespace OLToolbox.Layers
{
	public class ProductsLayerVM : FrameworkElementVM
	{
		public ObservableCollection<ProductVM> Products1 { get; private set; }

		public ObservableCollection<ProductVM> Products2 { get; private set; }

		public ObservableCollection<ProductVM> Products3 { get; private set; }

		public ObservableCollection<ProductVM> Products4 { get; private set; }

		/// <summary>
		/// Read from the current language section on every get; no change notice is raised for
		/// these text properties.
		/// </summary>
		public string FeedbackLabel
		{
			get
			{
				return Globals.Lang.Layer1.FEEDBACK_LABEL;
			}
		}

		public string FeedbackLink
		{
			get
			{
				return Globals.Lang.Layer1.FEEDBACK_LINK;
			}
		}

		public RelayCommand FeedbackCommand { get; private set; }

		public string ContactUsLabel
		{
			get
			{
				return Globals.Lang.Layer1.CONTACT_US_LABEL;
			}
		}

		public string ContactUsLink
		{
			get
			{
				return Globals.Lang.Layer1.CONTACT_US_LINK;
			}
		}

		public RelayCommand ContactUsCommand { get; private set; }
				
		/// <summary>
		/// The four collections are filled once here, and nothing in this class adds or removes
		/// items afterwards.
		/// </summary>
		public ProductsLayerVM()
		{
			Products1 = new ObservableCollection<ProductVM>();
			Products1.Add(new ProductVM(EProduct.vCardWizard, EWnd.Products));
			Products1.Add(new ProductVM(EProduct.SendLater, EWnd.Products));

			Products2 = new ObservableCollection<ProductVM>();
			Products2.Add(new ProductVM(EProduct.Sync2, EWnd.Products));
			Products2.Add(new ProductVM(EProduct.SyncGene, EWnd.Products));
			Products2.Add(new ProductVM(EProduct.Sync2Cloud, EWnd.Products));

			Products3 = new ObservableCollection<ProductVM>();
			Products3.Add(new ProductVM(EProduct.SafePSTBackup, EWnd.Products));
			Products3.Add(new ProductVM(EProduct.OstPstViewer, EWnd.Products));
			Products3.Add(new ProductVM(EProduct.PSTSplitter, EWnd.Products));
			Products3.Add(new ProductVM(EProduct.PSTMerger, EWnd.Products));
			Products3.Add(new ProductVM(EProduct.OST2, EWnd.Products));
			Products3.Add(new ProductVM(EProduct.PSTMover, EWnd.Products));

			Products4 = new ObservableCollection<ProductVM>();
			Products4.Add(new ProductVM(EProduct.DuplicateRemover, EWnd.Products));
			Products4.Add(new ProductVM(EProduct.DuplicateKiller, EWnd.Products));
			Products4.Add(new ProductVM(EProduct.Mergix, EWnd.Products));
			
			FeedbackCommand = new RelayCommand(Feedback);
			ContactUsCommand = new RelayCommand(ContactUs);
		}
		
		/// <summary>
		/// Forwards the command parameter unchanged to MainWndVM, as ContactUs does below.
		/// </summary>
		private void Feedback(object o)
		{
			MainWndVM.Feedback(o);
		}

		private void ContactUs(object o)
		{
			MainWndVM.ContactUs(o);
		}
	}
}
