/*
 * Holds the data for confirming a movement (date, destination account, account type and
 * organizational unit) as an editable CSLA business object. Each setter acts only when the value
 * actually changes, and then calls PropertyHasChanged, which re-runs that property's rules.
 * Setting the destination account or the unit id also refreshes the cached unit name, and
 * whichever of the two runs last decides it. Validation requires a destination account and a date
 * inside the range SQL Server accepts.
 */
using System;

namespace FinanceiroLibrary.Contas
{
	public class ConfirmacaoMovimentacaoDados : Csla.Core.BusinessBase
	{
		DateTime _data = DateTime.Today;
		Guid _contaDestinoId = Guid.Empty;
		ContaTipoEnum _contaTipo = ContaTipoEnum.Capital;
		Guid _unidadeOrganizacionalId = Guid.Empty;
		string _unidadeOrganizacionalNome = string.Empty;

		public DateTime Data
		{
			get { return _data; }
			set
			{
				if (!(_data.Equals(value)))
				{
					_data = value;
					PropertyHasChanged("Data");
				}
			}
		}

		/// <summary>
		/// Nullable editing view of Data, in which DateTime.MinValue stands for no date. Clearing
		/// it stores MinValue, which DataRule then reports as missing.
		/// </summary>
		public DateTime? Data_Edit
		{
			get
			{
				if (_data == DateTime.MinValue) return null;
				return _data;
			}
			set
			{
				if (value == null)
					Data = DateTime.MinValue;
				else
					Data = value.Value;
			}
		}

		public Guid ContaDestinoId
		{
			get { return _contaDestinoId; }
			set
			{
				if (!(_contaDestinoId.Equals(value)))
				{
					_contaDestinoId = value;

					Conta conta;
					PrincipalLibrary.UnidadesOrganizacionais.UnidadeOrganizacional unidadeOrganizacional;
					// The name is refreshed only when the id is non-empty and both lookups
					// succeed. If any of these fails, for example when Guid.Empty is set, the
					// previous name is kept, and _unidadeOrganizacionalId is never touched here.
					if (_contaDestinoId != Guid.Empty && Conta.TryGet(_contaDestinoId, out conta).Sucesso && PrincipalLibrary.UnidadesOrganizacionais.UnidadeOrganizacional.TryGet(conta.UnidadeOrganizacionalId, out unidadeOrganizacional).Sucesso)
					{
						_unidadeOrganizacionalNome = unidadeOrganizacional.NomeFantasiaOuRazaoSocial;
					}


					PropertyHasChanged("ContaDestinoId");
				}
			}
		}

		public ContaTipoEnum ContaTipo
		{
			get { return _contaTipo; }
			set
			{
				if (!(_contaTipo.Equals(value)))
				{
					_contaTipo = value;

					PropertyHasChanged("ContaTipo");
				}
			}
		}

		public string ContaTipoValor
		{
			get { return ContaTipoListValue.GetValor(_contaTipo); }
		}

		public string ContaTipoCodigo
		{
			get { return ContaTipoListValue.GetCodigo(_contaTipo); }
			set
			{
				// The code is converted to the enum before comparing, but the change is announced
				// under "ContaTipoCodigo", not "ContaTipo".
				var tipo = ContaTipoListValue.GetEnum(value);
				if (!(_contaTipo.Equals(tipo)))
				{
					_contaTipo = tipo;

					PropertyHasChanged("ContaTipoCodigo");
				}
			}
		}

		public Guid UnidadeOrganizacionalId
		{
			get { return _unidadeOrganizacionalId; }
			set
			{
				if (!(_unidadeOrganizacionalId.Equals(value)))
				{
					_unidadeOrganizacionalId = value;

					PropertyHasChanged("UnidadeOrganizacionalId");

					// The name is looked up after change notification, so it overwrites any name
					// set earlier through ContaDestinoId.
					_unidadeOrganizacionalNome = PrincipalLibrary.UnidadesOrganizacionais.UnidadeOrganizacional.ObterNomeFantasia(_unidadeOrganizacionalId);
				}
			}
		}

		public string UnidadeOrganizacionalNome
		{
			get
			{
				return _unidadeOrganizacionalNome;
			}
		}

		private void AddCommonRules()
		{
			// Changing Data_Edit re-checks Data's rules, and the true argument makes the
			// dependency run both ways.
			ValidationRules.AddDependantProperty("Data_Edit", "Data", true);

			// DateTime.MinValue fails this bound as well as DataRule, so a cleared date shows both
			// messages.
			ValidationRules.AddRule(new Csla.Validation.RuleHandler(Csla.Validation.CommonRules.MinValue<DateTime>), new Csla.Validation.CommonRules.MinValueRuleArgs<DateTime>("Data", new DateTime(1753, 1, 1), "A data deve ser maior que 01/01/1753"));
			ValidationRules.AddRule(new Csla.Validation.RuleHandler(Csla.Validation.CommonRules.MaxValue<DateTime>), new Csla.Validation.CommonRules.MaxValueRuleArgs<DateTime>("Data", new DateTime(9999, 12, 31), "A data deve ser menor que 31/12/9999"));
		}

		protected override void AddInstanceBusinessRules()
		{
			base.AddInstanceBusinessRules();

			ValidationRules.AddInstanceRule(Csla.Validation.CommonRules.GuidRequired, "ContaDestinoId", "A Conta de Destino deve ser informada.");
			ValidationRules.AddInstanceRule(new Csla.Validation.RuleHandler(DataRule), "Data_Edit");
			// Runs all rules at once so a new object starts with ContaDestinoId flagged, since it
			// defaults to Guid.Empty, while the default date of today passes.
			ValidationRules.CheckRules();
		}

		bool DataRule(object target, Csla.Validation.RuleArgs e)
		{
			// Checks Data rather than the Data_Edit argument, so a null set through Data_Edit,
			// stored as MinValue, is caught here.
			if (Data == DateTime.MinValue)
			{
				e.Description = "A data deve ser informada";
				return false;
			}
			return true;
		}

		protected override void AddBusinessRules()
		{
			AddCommonRules();
		}
	}
}
