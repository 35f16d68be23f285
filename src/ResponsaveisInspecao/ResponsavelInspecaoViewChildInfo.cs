/*
 * Read-only record of one person row (identity documents, address, two phones, flags and function
 * data) built from a SafeDataReader. Get calls the private constructor, which runs Fetch.
 * FetchObject copies each column into a field, wrapping any read error in DataReaderException, and
 * FetchChildren has nothing to load. After construction the state never changes; the properties
 * return fields directly or build display text such as masked CPF, CEP and phone numbers, "(DDD)
 * number" strings, and Portuguese labels for the boolean flags. GetIdValue hands Id to the
 * framework as the identity value.
 */
#pragma warning disable 1591
using System;
using Otimiza;
using DynamicExpresso;

using Csla;
using Csla.Data;
namespace FinanceiroLibrary.ResponsaveisInspecao
{
    [Serializable]
    public class ResponsavelInspecaoViewChildInfo : ReadOnlyBase<ResponsavelInspecaoViewChildInfo>
    {
        #region Atributos

        private Guid _id = Guid.Empty;

        private Guid _principal_FuncaoId = Guid.Empty;

        private Guid _principal_EmpresasId = Guid.Empty;

        private string _nome = string.Empty;

        private string _cpf = string.Empty;

        private string _rg = string.Empty;

        private string _crea = string.Empty;

        /// <summary>
        /// SmartDate(true) treats an empty date as DateTime.MinValue. FetchObject reuses that
        /// EmptyIsMin setting when it reads the column.
        /// </summary>
        private SmartDate _dataExpedicaoCrea = new SmartDate(true);

        private string _cep = string.Empty;

        private string _logradouro = string.Empty;

        private string _numero = string.Empty;

        private string _complemento = string.Empty;

        private string _bairro = string.Empty;

        private string _municipio = string.Empty;

        private string _uf = string.Empty;

        /// <summary>
        /// TelefoneTipo1 and TelefoneTipo2 are Guids read from their own columns; they are separate
        /// from the string TipoTelefone1 and TipoTelefone2 fields below.
        /// </summary>
        private Guid _telefoneTipo1 = Guid.Empty;

        private string _telefone1DDD = string.Empty;

        private string _telefone1 = string.Empty;

        private Guid _telefoneTipo2 = Guid.Empty;

        private string _telefone2 = string.Empty;

        private string _email = string.Empty;

        private string _telefone2DDD = string.Empty;

        private string _carimbo = string.Empty;

        private string _sexo = string.Empty;

        /// <summary>
        /// These booleans are also exposed as text by the matching *String properties.
        /// </summary>
        private bool _situacao = false;

        private bool _inspetorCipp = false;

        private bool _inspetorCiv = false;

        private bool _inspetorSegurancaVeicular = false;

        private string _tipoTelefone2 = string.Empty;

        private string _tipoTelefone1 = string.Empty;

        private string _funcao = string.Empty;

        private bool _inspetor = false;

        private bool _responsavelTecnico = false;

        private Guid _grupoGerencialId = Guid.Empty;

        private bool _funcaoAtiva = false;

        #endregion Atributos

        #region Propriedades

        /// <summary>
        /// Marks Id as a primary key that is not an identity column, for component-model data
        /// binding.
        /// </summary>
        [System.ComponentModel.DataObjectField(true, false)]
        public Guid Id
        {
            get { return _id; }
        }

        public Guid Principal_FuncaoId
        {
            get { return _principal_FuncaoId; }
        }

        public Guid Principal_EmpresasId
        {
            get { return _principal_EmpresasId; }
        }

        public string Nome
        {
            get { return _nome; }
        }

        public string CPF
        {
            get { return _cpf; }
        }

        /// <summary>
        /// Any existing mask is stripped with RemoveMask before RenderMask, so punctuated and bare
        /// stored values both reach the pattern as the same characters.
        /// </summary>
        public string CPFFormatado
        {
            get { return Otimiza.MaskedString.RenderMask(Otimiza.MaskedString.RemoveMask(_cpf), "###.###.###-##"); }
        }

        public string RG
        {
            get { return _rg; }
        }

        public string Crea
        {
            get { return _crea; }
        }

        public DateTime DataExpedicaoCrea
        {
            get { return _dataExpedicaoCrea.Date; }
        }

        /// <summary>
        /// SmartDate text, which is empty when the date is empty rather than showing a minimum
        /// date.
        /// </summary>
        public string DataExpedicaoCreaString
        {
            get { return _dataExpedicaoCrea.Text; }
        }

        public string CEP
        {
            get { return _cep; }
        }

        public string CEPFormatado
        {
            // Unlike the CPF, the stored CEP goes to RenderMask without RemoveMask first.
            get { return Otimiza.MaskedString.RenderMask(_cep, "#####-###"); }
        }

        public string Logradouro
        {
            get { return _logradouro; }
        }

        public string Numero
        {
            get { return _numero; }
        }

        public string Complemento
        {
            get { return _complemento; }
        }

        public string Bairro
        {
            get { return _bairro; }
        }

        public string Municipio
        {
            get { return _municipio; }
        }

        public string UF
        {
            get { return _uf; }
        }

        public Guid TelefoneTipo1
        {
            get { return _telefoneTipo1; }
        }

        public string Telefone1DDD
        {
            get { return _telefone1DDD; }
        }

        public string Telefone1
        {
            get { return _telefone1; }
        }

        public string Telefone1String
        {
            get
            {
                // A number that already contains "-" is returned unchanged; otherwise RenderMask
                // receives both an 8-digit and a 9-digit pattern.
                if (!_telefone1.Contains("-"))
                    return Otimiza.MaskedString.RenderMask(_telefone1, new string[] { "####-####", "####-#####" });
                else
                    return _telefone1;
            }
        }

        public string TipoTelefone1Completo
        {
            get
            {
                // Needs both the DDD and the formatted number: DDD "11" with Telefone1String
                // "1234-5678" gives "(11) 1234-5678", and a missing DDD gives an empty string
                // rather than a bare number.
                if (!string.IsNullOrEmpty(_telefone1DDD) && !string.IsNullOrEmpty(Telefone1String))
                    return string.Format("({0}) {1}", _telefone1DDD, Telefone1String);

                return string.Empty;
            }
        }

        public Guid TelefoneTipo2
        {
            get { return _telefoneTipo2; }
        }

        public string Telefone2
        {
            get { return _telefone2; }
        }

        public string Telefone2String
        {
            get
            {
                // Same rule as Telefone1String, applied to the second phone.
                if (!_telefone2.Contains("-"))
                    return Otimiza.MaskedString.RenderMask(_telefone2, new string[] { "####-####", "####-#####" });
                else
                    return _telefone2;
            }
        }

        public string TipoTelefone2Completo
        {
            get
            {
                // Same rule as TipoTelefone1Completo: both parts or an empty string.
                if (!string.IsNullOrEmpty(_telefone2DDD) && !string.IsNullOrEmpty(Telefone2String))
                    return string.Format("({0}) {1}", _telefone2DDD, Telefone2String);

                return string.Empty;
            }
        }

        public string Email
        {
            get { return _email; }
        }

        public string Telefone2DDD
        {
            get { return _telefone2DDD; }
        }

        public string Carimbo
        {
            get { return _carimbo; }
        }

        public string Sexo
        {
            get { return _sexo; }
        }

        public bool Situacao
        {
            get { return _situacao; }
        }

        public string SituacaoString
        {
            get
            {
                // True shows "Ativo" and false shows "Inativo".
                if (_situacao)
                    return "Ativo";
                else
                    return "Inativo";
            }
        }

        public bool InspetorCipp
        {
            get { return _inspetorCipp; }
        }

        public string InspetorCippString
        {
            get
            {
                // True shows "Sim" and false shows "Não"; the two flag properties that follow use
                // the same mapping.
                if (_inspetorCipp)
                    return "Sim";
                else
                    return "Não";
            }
        }

        public bool InspetorCiv
        {
            get { return _inspetorCiv; }
        }

        public string InspetorCivString
        {
            get
            {
                if (_inspetorCiv)
                    return "Sim";
                else
                    return "Não";
            }
        }

        public bool InspetorSegurancaVeicular
        {
            get { return _inspetorSegurancaVeicular; }
        }

        public string InspetorSegurancaVeicularString
        {
            get
            {
                if (_inspetorSegurancaVeicular)
                    return "Sim";
                else
                    return "Não";
            }
        }

        public string TipoTelefone2
        {
            get { return _tipoTelefone2; }
        }

        public string TipoTelefone1
        {
            get { return _tipoTelefone1; }
        }

        public string Funcao
        {
            get { return _funcao; }
        }

        public bool Inspetor
        {
            get { return _inspetor; }
        }

        public bool ResponsavelTecnico
        {
            get { return _responsavelTecnico; }
        }

        public Guid GrupoGerencialId
        {
            get { return _grupoGerencialId; }
        }

        public bool FuncaoAtiva
        {
            get { return _funcaoAtiva; }
        }

        #endregion Propriedades




        #region Construtores

        #endregion Construtores

        #region Métodos Core

        /// <summary>
        /// Gives the framework Id as this object's identity value.
        /// </summary>
        protected override object GetIdValue()
        {
            return _id;
        }

        #endregion Métodos Core

        #region Fábrica

        /// <summary>
        /// Internal factory; the reader must already be on a row that holds every column
        /// FetchObject reads by name.
        /// </summary>
        internal static ResponsavelInspecaoViewChildInfo Get(SafeDataReader dr)
        {
            return new ResponsavelInspecaoViewChildInfo(dr);
        }

        private ResponsavelInspecaoViewChildInfo(SafeDataReader dr)
        {
            Fetch(dr);
        }

        #endregion Fábrica

        #region Data Access

        /// <summary>
        /// The object's own fields are filled before the children step.
        /// </summary>
        private void Fetch(SafeDataReader dr)
        {
            FetchObject(dr);
            FetchChildren(dr);
        }

        private void FetchObject(SafeDataReader dr)
        {
            // Any failure on a column, such as a missing name or a type mismatch, is rethrown as
            // DataReaderException. Because this runs from the constructor, no half-filled instance
            // is returned.
            try
            {
                _id = dr.GetGuid("Id");
                _principal_FuncaoId = dr.GetGuid("Principal_FuncaoId");
                _principal_EmpresasId = dr.GetGuid("Principal_EmpresasId");
                _nome = dr.GetString("Nome");
                _cpf = dr.GetString("CPF");
                _rg = dr.GetString("RG");
                _crea = dr.GetString("Crea");
                // Keeps the field's EmptyIsMin setting and marks the loaded date as local time.
                _dataExpedicaoCrea = dr.GetSmartDate("DataExpedicaoCrea", _dataExpedicaoCrea.EmptyIsMin, System.DateTimeKind.Local);
                _cep = dr.GetString("CEP");
                _logradouro = dr.GetString("Logradouro");
                _numero = dr.GetString("Numero");
                _complemento = dr.GetString("Complemento");
                _bairro = dr.GetString("Bairro");
                _municipio = dr.GetString("Municipio");
                _uf = dr.GetString("UF");
                _telefoneTipo1 = dr.GetGuid("TelefoneTipo1");
                _telefone1DDD = dr.GetString("Telefone1DDD");
                _telefone1 = dr.GetString("Telefone1");
                _telefoneTipo2 = dr.GetGuid("TelefoneTipo2");
                _telefone2 = dr.GetString("Telefone2");
                _email = dr.GetString("Email");
                _telefone2DDD = dr.GetString("Telefone2DDD");
                _carimbo = dr.GetString("Carimbo");
                _sexo = dr.GetString("Sexo");
                _situacao = dr.GetBoolean("Situacao");
                _inspetorCipp = dr.GetBoolean("InspetorCipp");
                _inspetorCiv = dr.GetBoolean("InspetorCiv");
                _inspetorSegurancaVeicular = dr.GetBoolean("InspetorSegurancaVeicular");
                _tipoTelefone2 = dr.GetString("TipoTelefone2");
                _tipoTelefone1 = dr.GetString("TipoTelefone1");
                _funcao = dr.GetString("Funcao");
                _inspetor = dr.GetBoolean("Inspetor");
                _responsavelTecnico = dr.GetBoolean("ResponsavelTecnico");
                _grupoGerencialId = dr.GetGuid("GrupoGerencialId");
                _funcaoAtiva = dr.GetBoolean("FuncaoAtiva");
            }
            catch (Exception ex)
            {
                throw new DataReaderException(ex);
            }
        }

        /// <summary>
        /// Nothing to load; it remains the second step of Fetch.
        /// </summary>
        private void FetchChildren(SafeDataReader dr)
        {
        }

        #endregion Data Access
    }
}
