/*
 * Collects the details for a service certificate, exports it to PDF from a Word template and opens
 * the file. A static table of subsidiaries feeds a picker. Choosing a subsidiary, or flipping the
 * predefined-values switch, copies that subsidiary's name, address, contacts and logo into the
 * text settings. Each field that IsReportFormCompleted checks re-evaluates the create command when
 * it changes. Running the command shows a busy popup, builds the placeholder map from the current
 * values, then stores and launches the PDF.
 */
using Newtonsoft.Json;
using Quavatia.CustomControls;
using Quavatia.Resx;
using Quavatia.Styles;
using Quavatia.Util;
using Quavatia.Util.FileExporter;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Quavatia.ViewModels.SystemSpecific.QE.Bending_Beam_Calibration
{
	/// <summary>
	/// The Data keys are the same placeholder keys the certificate map uses, and every entry in the
	/// static table has all eight, because UpdateSubsidiaryValues reads them by indexer.
	/// </summary>
	public class Subsidiary
	{
		public string Name { get; set; }
		public Dictionary<string, string> Data { get; set; }
	}
	public class ReportCreationViewModel : PopupViewModelBase
	{
		/// <summary>
		/// Filled once by the static constructor. C# runs that constructor before any instance
		/// exists, so the SubsidiaryPicker initializer can already read it.
		/// </summary>
		public static ObservableCollection<Subsidiary> Subsidiaries;
		public TextEntrySetting SubsidiaryName { get; set; } = new TextEntrySetting
		(
			defaultValue: "",
			persistentStorageKey: null,
			settingName: nameof(SubsidiaryName)
		)
		{
			Hint = "Subsidiary name",
			IsEnabled = true,
			VisibilityCondition = (setting) => !setting.IsFatherEnabled,
			IsVisible = false
		};
		public TextEntrySetting AddressLine1 { get; set; } = new TextEntrySetting
		(
			defaultValue: "",
			persistentStorageKey: null,
			settingName: nameof(AddressLine1)
		)
		{
			Hint = "Address line 1",
			IsEnabled = true,
			VisibilityCondition = (setting) => !setting.IsFatherEnabled,
			IsVisible = false

		};
		public TextEntrySetting AddressLine2 { get; set; } = new TextEntrySetting
		(
			defaultValue: "",
			persistentStorageKey: null,
			settingName: nameof(AddressLine2)
		)
		{
			Hint = "Address line 2",
			IsEnabled = true,
			VisibilityCondition = (setting) => !setting.IsFatherEnabled,
			IsVisible = false
		};

		public TextEntrySetting AddressLine3 { get; set; } = new TextEntrySetting
		(
			defaultValue: "",
			persistentStorageKey: null,
			settingName: nameof(AddressLine3)
		)
		{
			Hint = "Address line 3",
			IsEnabled = true,
			VisibilityCondition = (setting) => !setting.IsFatherEnabled,
			IsVisible = false
		};

		public TextEntrySetting AddressLine4 { get; set; } = new TextEntrySetting
		(
			defaultValue: "",
			persistentStorageKey: null,
			settingName: nameof(AddressLine4)
		)
		{
			Hint = "Address line 4",
			IsEnabled = true,
			VisibilityCondition = (setting) => !setting.IsFatherEnabled,
			IsVisible = false
		};
		public TextEntrySetting Telephone { get; set; } = new TextEntrySetting
		(
			defaultValue: "",
			persistentStorageKey: null,
			settingName: nameof(Telephone)
		)
		{
			Hint = "Telephone",
			IsEnabled = true,
			VisibilityCondition = (setting) => !setting.IsFatherEnabled,
			IsVisible = false
		};
		public TextEntrySetting Email { get; set; } = new TextEntrySetting
		(
			defaultValue: "",
			persistentStorageKey: null,
			settingName: nameof(Email)
		)
		{
			Hint = "Email",
			IsEnabled = true,
			VisibilityCondition = (setting) => !setting.IsFatherEnabled,
			IsVisible = false
		};
		/// <summary>
		/// Never visible. It changes only through UpdateSubsidiaryValues and fills the
		/// "I&lt;Logo&gt;" placeholder.
		/// </summary>
		public TextEntrySetting Logo { get; set; } = new TextEntrySetting
		(
			defaultValue: "QuavatiaAlraniaLogo.png",
			persistentStorageKey: null,
			settingName: nameof(Logo)
		)
		{
			Hint = "Logo",
			IsEnabled = true,
			VisibilityCondition = (setting) => false
		};
		/// <summary>
		/// Has no default and is not writable. The constructor sets it from its argument, and the
		/// certificate uses it for both "T&lt;Type&gt;" and "T&lt;Model&gt;".
		/// </summary>
		public TextEntrySetting Model { get; set; } = new TextEntrySetting
		(
			defaultValue: null,
			persistentStorageKey: "Sensor",
			settingName: nameof(Model)
		)
		{
			Hint = AppResources.Operator,
			IsEnabled = true,
			IsWritable = false
		};
		/// <summary>
		/// Unlike the subsidiary fields, this one has a persistent storage key.
		/// </summary>
		public TextEntrySetting ServiceCheckOperatorName { get; set; } = new TextEntrySetting
		(
			defaultValue: "",
			persistentStorageKey: "CalibrationCheckOperatorName",
			settingName: nameof(ServiceCheckOperatorName)
		)
		{
			Hint = AppResources.Operator,
			IsEnabled = true
		};
		public TextEntrySetting SerialNumber { get; set; } = new TextEntrySetting
		(
			defaultValue: "",
			persistentStorageKey: null,
			settingName: nameof(SerialNumber)
		)
		{
			Hint = "Serial Number",
			IsEnabled = true
		};
		/// <summary>
		/// Options are a copy of the subsidiary names taken when the instance is built, in table
		/// order. The picked name is matched back by Name in UpdateSubsidiaryValues.
		/// </summary>
		public PickerSetting<string> SubsidiaryPicker { get; set; } = new PickerSetting<string>
		(
			defaultValue: null,
			persistentStorageKey: "ServiceSubsidiary",
			settingName: nameof(SubsidiaryPicker)
		)
		{
			Hint = "Subsidiary",
			Options = new ObservableCollection<string>(Subsidiaries.Select(subsidiary => subsidiary.Name)),
			IsEnabled = true,
			VisibilityCondition = (setting) => true,
			IsTracked = true,
		};
		public SwitchSetting UseDefaultSubsidiaryValues { get; set; } = new SwitchSetting
		(
			defaultValue: true,
			persistentStorageKey: null,
			settingName: nameof(UseDefaultSubsidiaryValues)
		)
		{
			Hint = "Use predefined values",
			Children = new ObservableCollection<ISettingViewModelBase>
			{

			},
			IsEnabled = true,
		
		};

		public Command CreateCertificateCommand { get; }

		/// <summary>
		/// Finds the subsidiary whose Name equals the picker value; a null or unknown name leaves
		/// every field as it is. Otherwise it overwrites all eight fields, including text the user
		/// typed. It runs on both picker and switch changes, whichever way the switch was flipped.
		/// </summary>
		private void UpdateSubsidiaryValues()
		{
			string subsidiaryName = SubsidiaryPicker.SettingValue;
			var subsidiary = Subsidiaries.FirstOrDefault(s => s.Name == subsidiaryName);
			var subsidiaryData = subsidiary?.Data;

			if (subsidiaryData != null)
			{
				SubsidiaryName.SettingValue = subsidiaryData["T<Subsidiary>"];
				AddressLine1.SettingValue = subsidiaryData["T<Address line 1>"];
				AddressLine2.SettingValue = subsidiaryData["T<Address line 2>"];
				AddressLine3.SettingValue = subsidiaryData["T<Address line 3>"];
				AddressLine4.SettingValue = subsidiaryData["T<Address line 4>"];
				Telephone.SettingValue = subsidiaryData["T<Telephone>"];
				Email.SettingValue = subsidiaryData["T<Email>"];
				Logo.SettingValue = subsidiaryData["I<Logo>"];
			}
		}

		/// <summary>
		/// Seven fields must differ from their empty-string defaults. AddressLine3, AddressLine4,
		/// Logo and Model are not checked, so a subsidiary with an empty fourth address line still
		/// passes. The comparison is exact, so a serial number of a single space counts as filled.
		/// </summary>
		private bool IsReportFormCompleted =>
		SerialNumber.SettingValue != SerialNumber.DefaultValue &&
		ServiceCheckOperatorName.SettingValue != ServiceCheckOperatorName.DefaultValue &&
		SubsidiaryName.SettingValue != SubsidiaryName.DefaultValue && 
		AddressLine1.SettingValue != AddressLine1.DefaultValue && 
		AddressLine2.SettingValue != AddressLine2.DefaultValue && 
		Telephone.SettingValue != Telephone.DefaultValue && 
		Email.SettingValue != Email.DefaultValue;

		/// <summary>
		/// Builds into a local collection and assigns Subsidiaries only at the end. The insertion
		/// order here is the order the picker shows.
		/// </summary>
		static ReportCreationViewModel()
		{
			var subsidiaries = new ObservableCollection<Subsidiary>();

			subsidiaries.Add(new Subsidiary {
				Name = "ALRANIA SPA",
				Data = new Dictionary<string, string> {
					{"T<Subsidiary>","ALRANIA SPA"},
					{"T<Address line 1>","Via Esempio, 1"},
					{"T<Address line 2>","00000 Sample Town"},
					{"T<Address line 3>","Italy"},
					{"T<Address line 4>",""},
					{"T<Telephone>","+39 000 000 0001"},
					{"T<Email>","info@it-office.example"},
					{"I<Logo>","AlraniaLogo.png"},
				}
			});
			subsidiaries.Add(new Subsidiary {
				Name = "QUAVATIA AG",
				Data = new Dictionary<string, string> {
					{"T<Subsidiary>","QUAVATIA AG"},
					{"T<Address line 1>","Example Road 2"},
					{"T<Address line 2>","CH-0000 Sample Town"},
					{"T<Address line 3>","Switzerland"},
					{"T<Address line 4>",""},
					{"T<Telephone>","+41 00 000 00 02"},
					{"T<Email>","info@ch-office.example"},
					{"I<Logo>","QuavatiaAlraniaLogo.png"}
				}
			});
			subsidiaries.Add(new Subsidiary {
				Name = "ALRANIA UK Ltd",
				Data = new Dictionary<string, string> {
					{"T<Subsidiary>","ALRANIA UK Ltd"},
					{"T<Address line 1>","Example Court" },
					{"T<Address line 2>","Sample Quay" },
					{"T<Address line 3>","AB1 2CD" },
					{"T<Address line 4>",""},
					{"T<Telephone>", "+44 (0) 0000 000003" },
					{"T<Email>","sales@uk-office.example" },
					{"I<Logo>","AlraniaLogo.png" }
				}
			});
			subsidiaries.Add(new Subsidiary {
				Name = "ALRANIA Inc.",
				Data = new Dictionary<string, string> {
					{"T<Subsidiary>","ALRANIA Inc." },
					{"T<Address line 1>","1 Example Street" },
					{"T<Address line 2>","Sample Town, MA" },
					{"T<Address line 3>","00000 USA" },
					{"T<Address line 4>",""},
					{"T<Telephone>","Toll Free 1-800-000-0004" },
					{"T<Email>","info@us-office.example" },
					{"I<Logo>","AlraniaLogo.png" },
				}
			});
			subsidiaries.Add(new Subsidiary {
				Name = "ALRANIA DEUTSCHLAND GmbH",
				Data = new Dictionary<string, string> {
					{"T<Subsidiary>", "ALRANIA DEUTSCHLAND GmbH" },
					{"T<Address line 1>","Beispielstraße 1" },
					{"T<Address line 2>","D-00000" },
					{"T<Address line 3>","Musterstadt" },
					{"T<Address line 4>",""},
					{"T<Telephone>", "+49 (0) 00000005" },
					{"T<Email>","vertrieb@de-office.example" },
					{"I<Logo>","AlraniaLogo.png" },
				}
			});
			subsidiaries.Add(new Subsidiary {
				Name = "ALRANIA FRANCE SA",
				Data = new Dictionary<string, string> {
					{"T<Subsidiary>","ALRANIA FRANCE SA" },
					{"T<Address line 1>","PARC EXEMPLE" },
					{"T<Address line 2>","Bâtiment A" },
					{"T<Address line 3>","Allée de l'Exemple" },
					{"T<Address line 4>","00000 Sample Town"},
					{"T<Telephone>","+33 (0) 000000006" },
					{"T<Email>","commercial@fr-office.example" },
					{"I<Logo>","AlraniaLogo.png" },
				}
			});
			// This entry's Name differs from its "T<Subsidiary>" text, so the picker shows one
			// string while the certificate prints the other.
			subsidiaries.Add(new Subsidiary {
				Name = "(Shanghai) ALRANIA AUTOMATION TECHNOLOGY Co., Ltd.",
				Data = new Dictionary<string, string> {
					{"T<Subsidiary>","ALRANIA AUTOMATION TECHNOLOGY (Shanghai) Co., Ltd." },
					{"T<Address line 1>","No. 1, Example Road" },
					{"T<Address line 2>","Sample District, Shanghai" },
					{"T<Address line 3>","China 000000" },
					{"T<Address line 4>","" },
					{"T<Telephone>","+86 00 00000007" },
					{"T<Email>","info@cn-office.example" },
					{"I<Logo>","AlraniaLogo.png" },
				}
			});
			subsidiaries.Add(new Subsidiary {
				Name = "ALRANIA INDIA",
				Data = new Dictionary<string, string> {
					{"T<Subsidiary>","ALRANIA INDIA" },
					{"T<Address line 1>","Plot No. 1, Ground Floor" },
					{"T<Address line 2>","Example Road, Sample Block" },
					{"T<Address line 3>","Sample Town - 000000, India" },
					{"T<Address line 4>","" },
					{"T<Telephone>","+91 00 00000008" },
					{"T<Email>","india@in-office.example" },
					{"I<Logo>","AlraniaLogo.png" },
				}
			});
			subsidiaries.Add(new Subsidiary {
				Name = "ALRANIA BENELUX NV",
				Data = new Dictionary<string, string> {
					{"T<Subsidiary>","ALRANIA BENELUX NV" },
					{"T<Address line 1>","Zone 1, nr. 0000" },
					{"T<Address line 2>","Voorbeeldstraat 1" },
					{"T<Address line 3>","B-0000 SAMPLE TOWN" },
					{"T<Address line 4>","" },
					{"T<Telephone>","+32 (0) 00000009" },
					{"T<Email>","info@be-office.example" },
					{"I<Logo>","AlraniaLogo.png" },
				}
			});
			subsidiaries.Add(new Subsidiary {
				Name = "ALRANIA ASIA",
				Data = new Dictionary<string, string> {
					{"T<Subsidiary>","ALRANIA ASIA" },
					{"T<Address line 1>","1 Example Road" },
					{"T<Address line 2>","#01-01" },
					{"T<Address line 3>","Sample Building" },
					{"T<Address line 4>","Singapore 000000" },
					{"T<Telephone>","+65 0 0000010" },
					{"T<Email>","info@sg-office.example" },
					{"I<Logo>", "QuavatiaAlraniaLogo.png"},
				}
			});
			subsidiaries.Add(new Subsidiary {
				Name = "ALRANIA BRASIL",
				Data = new Dictionary<string, string> {
					{"T<Subsidiary>","ALRANIA BRASIL" },
					{"T<Address line 1>","EXEMPLO LTDA" },
					{"T<Address line 2>","Avenida Exemplo 1" },
					{"T<Address line 3>","Vila Exemplo" },
					{"T<Address line 4>","00000-000 SAMPLE TOWN - SP" },
					{"T<Telephone>","+55 (00) 0000-0011" },
					{"T<Email>","commercial@br-office.example" },
					{"I<Logo>","AlraniaLogo.png" },
				}
			});
			Subsidiaries = subsidiaries;
		}
		public ReportCreationViewModel(string sensorModel) 
		{
			CancelOnCurtainTouch = false;
			// Model is not writable by the user, so this constructor argument is its only source.
			Model.SettingValue = sensorModel;
			// These seven settings become children of the switch so their visibility follows it.
			// Logo stays outside and hidden.
			foreach (var setting in new ISettingViewModelBase[] { SubsidiaryName, AddressLine1, AddressLine2, AddressLine3, AddressLine4, Telephone, Email })
				UseDefaultSubsidiaryValues.Children.Add(setting);

			// The null-conditional is needed because CreateCertificateCommand is assigned only at
			// the end of this constructor. AddressLine3 and AddressLine4 get no handler because
			// they do not affect completion.
			SerialNumber.OnValueUpdated = (val) =>
			{
				CreateCertificateCommand?.ChangeCanExecute();
			};
			ServiceCheckOperatorName.OnValueUpdated = (val) =>
			{
				CreateCertificateCommand?.ChangeCanExecute();
			};
			SubsidiaryName.OnValueUpdated = (val) =>
			{
				CreateCertificateCommand?.ChangeCanExecute();
			};
			AddressLine1.OnValueUpdated = (val) =>
			{
				CreateCertificateCommand?.ChangeCanExecute();
			};
			AddressLine2.OnValueUpdated = (val) =>
			{
				CreateCertificateCommand?.ChangeCanExecute();
			};

			Telephone.OnValueUpdated = (val) =>
			{
				CreateCertificateCommand?.ChangeCanExecute();
			};
			Email.OnValueUpdated = (val) =>
			{
				CreateCertificateCommand?.ChangeCanExecute();
			};


			// Both the picker and the switch refill the subsidiary fields from the table.
			SubsidiaryPicker.OnValueUpdated = (val) =>
					UpdateSubsidiaryValues();
			UseDefaultSubsidiaryValues.OnValueUpdated = (val) =>
					UpdateSubsidiaryValues();

			CreateCertificateCommand = new Command
			(
				async () =>
				{
					// The busy view gets its own PopupViewModelBase as binding context, so it can
					// be hidden at the end independently of this popup.
					View isBusyView = new StackLayout
					{
						Children =
						{
							new CustomControls.IsBusySLogo
							{
								Color = Colors.Accent,
								HorizontalOptions = LayoutOptions.FillAndExpand,
								VerticalOptions = LayoutOptions.FillAndExpand,
							},
						},
						BindingContext = new PopupViewModelBase
						{
							CancelOnCurtainTouch = false
						},
						WidthRequest = Parameters.DialogPopupMinimumDimension,
						HeightRequest = Parameters.DialogPopupMinimumDimension,
						HorizontalOptions = LayoutOptions.Center,
						VerticalOptions = LayoutOptions.Center,
					};

					App.AppModel.SetAppPopupContentAction(isBusyView);

					// The replacement map is built inside the delegate on a worker task, so the
					// values are read when the exporter requests them. The date uses
					// day/month/four-digit-year with the invariant culture, so it does not vary
					// with the device locale. One font file serves regular, bold and italic.
					var pdfExp = new PDFFileExporter
					(
						getReplaceInTemplateDic: (pdf) => Task.Run
						(
							() =>
							{
								return new Dictionary<string, object>()
								{
									{ "T<Subsidiary>", SubsidiaryName.SettingValue },
									{ "T<Address line 1>", AddressLine1.SettingValue },
									{ "T<Address line 2>", AddressLine2.SettingValue },
									{ "T<Address line 3>", AddressLine3.SettingValue },
									{ "T<Address line 4>", AddressLine4.SettingValue },

									{ "T<Telephone>", Telephone.SettingValue },
									{ "T<Email>", Email.SettingValue },
									{ "I<Logo>", Logo.SettingValue },

									{ "T<Type>", Model.SettingValue },
									{ "T<Model>", Model.SettingValue },

									{ "T<SerialNumber>", SerialNumber.SettingValue },
									{ "T<Date>", DateTime.Today.ToString(
										"dd/MM/yyyy",
										CultureInfo.InvariantCulture
										)},
									{ "T<Operator>", ServiceCheckOperatorName.SettingValue },
								};
							}
						),
						defaultTemplatePath: "ServiceCertificate.docx",
						fontRequest: new FontRequest
						{
							FontName = "Go Noto CJKCore",
							BoldResourceName = "GoNotoCJKCore.ttf",
							ItalicResourceName = "GoNotoCJKCore.ttf",
							RegularResourceName = "GoNotoCJKCore.ttf"
						}
					)
					{
						IsSelected = true,
					};
					// The serial text is used as typed: serial "AB123" gives "ServiceCertificate
					// SN_AB123.pdf".
					string fileName = $"ServiceCertificate SN_{SerialNumber.SettingValue}.pdf";
					// The single PDF exporter writes the file, and the returned path is the one
					// launched next.
					string fullPath = await FileUtil.StoreMultipleFiles
					(
						fileName: fileName,
						exporters: new List<IFileExporter>
						{
							pdfExp
						}
					);

					await FileUtil.LaunchFileAsync(fullPath);

					// OnCurtainTouched is awaited first, so the busy logo stays visible until it
					// completes and is hidden last.
					await OnCurtainTouched();
					(isBusyView.BindingContext as PopupViewModelBase).IsVisible = false;
				},
				() => IsReportFormCompleted
			);
		}

	}
}
