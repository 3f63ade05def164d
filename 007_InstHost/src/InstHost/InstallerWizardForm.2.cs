/*
 * Scans an assembly for a product install instruction type, creates it and chooses its status
 * (install, update, uninstall or disabled) from the registration check and the uninstall setting.
 * The first product found is kept in DcA2WOi2FK, and its matched hotfixes are appended to
 * PCk2NmlJ0h. SelectCase sets the wizard texts for the current mode and opens a page.
 * CompareVersions orders version strings that may carry a suffix after NotAHotfixDelimiter.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Web;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraWizard;
using InstInterface;
using SupportLib;

namespace InstHost
{
	public partial class InstallerWizardForm : XtraForm, IProductInstallInstructionProcessor
	{
		/// <summary>
		/// Each type must implement the interface named by namespace plus class, and its namespace
		/// must contain ProductInfoNamespace. Each match is instantiated, but only the first is
		/// configured, because DcA2WOi2FK is set at the end and later matches fail the null check.
		/// </summary>
		private void LoadProducts(Assembly a, string ProductInfoNamespace, string ProductInfoClass)
		{
			Type[] types = a.GetTypes();
			int counter = 0;
			while (counter < types.Length)
			{
				Type type_ = types[counter];

				if (type_.GetInterface(ProductInfoNamespace + "." + ProductInfoClass) != null
				  &&
				  type_.Namespace.Contains(ProductInfoNamespace))
				{
					IProductInstallInstruction product =
						(IProductInstallInstruction) Activator.CreateInstance(type_);

					if (DcA2WOi2FK == null)
					{
						if (Logger.Current().Enabled)
						{
							Logger.SetProductName(product.ProductDescription.FolderName);
						}

						// Hands the product this form as its processor so the product can call
						// back into the wizard.
						product.InstructionProcessor = this;

						Logger.Write(string.Format("Found product {0} version {1} of {2}", product.ProductDescription.Name,
						                           product.ProductDescription.Version,
						                           product.ProductDescription.BuildDate.ToShortDateString()));

						ProductDescription registeredProduct;
						List<ProductDescription> matchedHotfixes;
						// The check reports whether this exact product is registered and which
						// hotfixes match it; both out values drive the status chosen below.
						bool registered = Utils.CheckProductRegistration(product.ProductDescription.ProductName, product.ProductDescription.Locale, product.ProductDescription.Name,
						                                        product.ProductDescription.Version, out registeredProduct,
						                                        out matchedHotfixes);

						#region Uninstall
						if (AppSettings.CurrentSettings().Uninstall)
						{
							if (registered)
							{
								Logger.Write(string.Format("Registered product {0} version {1} of {2}", registeredProduct.Name,
								                           registeredProduct.Version,
								                           registeredProduct.BuildDate.ToShortDateString()));

								// Uninstall is offered only when both the version string and the
								// build date equal the registered ones; any other registered build
								// is disabled.
								if (string.Compare(product.ProductDescription.Version, registeredProduct.Version) == 0
								    && product.ProductDescription.BuildDate == registeredProduct.BuildDate)
								{
									// Recovers the parent folder by splitting InstallDir on a
									// backslash plus FolderName. For example, C:\Apps\Tool with
									// FolderName Tool gives C:\Apps, since the trailing empty
									// piece is dropped.
									string[] dirComponents = registeredProduct.InstallDir.Split(new string[]{@"\" + registeredProduct.FolderName},StringSplitOptions.RemoveEmptyEntries);
									product.Settings.DestinationDir = dirComponents[0];
									product.Status = ProductInstructionStatusEnum.Uninstall;

									Logger.Write("Product setting for [" + product.ProductDescription.Name + "] will be [uninstalled]");
								}
								else
								{
									product.Status = ProductInstructionStatusEnum.Disabled;
									Logger.Write("Product setting will be [disable] for " + product.ProductDescription.Name);
								}
							}
							else
							{
								product.Status = ProductInstructionStatusEnum.Disabled;
								Logger.Write("Product setting will be [disable] for " + product.ProductDescription.Name);
							}
						}
						#endregion Uninstall
						else if (registered)
						{
							// In install mode, a product that is already registered is disabled
							// rather than installed again.
							Logger.Write(string.Format("Registered product {0} version {1} of {2}", registeredProduct.Name,
							                           registeredProduct.Version,
							                           registeredProduct.BuildDate.ToShortDateString()));

							product.Status = ProductInstructionStatusEnum.Disabled;
							Logger.Write("Product setting will be [disable] for " + product.ProductDescription.Name);
						}
						else if (matchedHotfixes.Count > 0)
						{
							// Not registered, but hotfixes matched, so the product is set to
							// update.
							product.Status = ProductInstructionStatusEnum.Update;
							Logger.Write("Product setting will be [update] for " + product.ProductDescription.Name);
						}
						else
						{
							product.Status = ProductInstructionStatusEnum.Install;
							Logger.Write("Product setting will be [install] for " + product.ProductDescription.Name);
						}

						// Hotfixes are collected in every mode, including uninstall and disabled.
						PCk2NmlJ0h.AddRange(matchedHotfixes);
						DcA2WOi2FK = product;
					}
				}

				counter++;
			}
		}
		
		
		/// <summary>
		/// The texts differ by mode, and the same page, dWH2zvdE3I, is selected in both cases.
		/// </summary>
		public void SelectCase()
		{
			if (AppSettings.CurrentSettings().Uninstall)
			{
				m5tEwFT4tB.Text = "This uninstallation consists of:";
				s5DEEsrVJG.Text = "Select the Products you want to be uninstalled and click [Next] button";
				T8m2mta1H6.Text = "Uninstallation is now complete! Click Exit to quit from Installer";
			}
			else
			{
				m5tEwFT4tB.Text = "This installation consists of:";
				s5DEEsrVJG.Text = "Installation could not be completed";
				T8m2mta1H6.Text = "Installation is now complete! {@ProductName} files were " +
				                  "successfully installed." +
				                  " Click Exit to quit from Installer";
			}

			LCr2cQFn6P.SelectedPage = dWH2zvdE3I;
		}
		
		
		/// <summary>
		/// Returns a sign. The base parts, before the first delimiter, are compared as
		/// System.Version values, so 2.0 against 1.9 is positive.
		/// </summary>
		private static int CompareVersions(string a, string b)
		{
			if (a.Equals(b))
			{
				return 0;
			}

			string x0 = a;
			string hotfix = "";
			string b1 = b;
			string secondHotfix = "";

			if (a.Contains(NotAHotfixDelimiter))
			{
				x0 = a.Substring(0, a.IndexOf(NotAHotfixDelimiter));
				// The suffix keeps the delimiter itself, from its index to the end of the string.
				hotfix = a.Substring(a.IndexOf(NotAHotfixDelimiter), a.Length - a.IndexOf(NotAHotfixDelimiter));
			}

			if (b.Contains(NotAHotfixDelimiter))
			{
				b1 = b.Substring(0, b.IndexOf(NotAHotfixDelimiter));
				secondHotfix = b.Substring(b.IndexOf(NotAHotfixDelimiter), b.Length - b.IndexOf(NotAHotfixDelimiter));
			}

			Version x_ver = new Version(x0);
			Version x1_ver = new Version(b1);

			if (x_ver != x1_ver)
			{
				return x_ver.CompareTo(x1_ver);
			}

			// With equal bases, a version without a suffix ranks above the other one.
			if (hotfix.Equals(""))
			{
				return 1;
			}

			if (!secondHotfix.Equals(""))
			{
				// Two suffixes are compared as strings with culture-sensitive CompareTo.
				return hotfix.CompareTo(secondHotfix);
			}
			
			// Here a has a suffix and b has none, so a ranks lower.
			return -1;
		}
	}
}
