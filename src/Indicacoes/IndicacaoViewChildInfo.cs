/*
 * Read-only values of one Indicacoes row, copied from a SafeDataReader that the caller has already
 * positioned on a row and exposed only through getters. The internal Get method calls the private
 * constructor, which calls Fetch, and Fetch runs FetchObject to copy every column before calling
 * FetchChildren. This code never advances or closes the reader, so the caller owns iteration and
 * disposal. Unlike IndicacaoPesquisa, the commission values here are decimals, and PagamentoFatura
 * and Situacao are booleans. TelefoneFormatado builds a display string for the first phone.
 */
using Talberia = Otimiza;
using System;
using System.Text;
using System.Data.SqlClient;
using CoreLibrary;
using Csla;
using Csla.Data;
using System.ComponentModel.DataAnnotations;

namespace FinanceiroLibrary.Indicacoes
{
    /// <summary>
    /// Serializable lets the object be serialized, so it can travel through the CSLA data portal.
    /// </summary>
    [Serializable]
    public class IndicacaoViewChildInfo : ReadOnlyBase<IndicacaoViewChildInfo>
    {
        #region Propriedades

        /// <summary>
        /// These defaults last only until FetchObject overwrites every field. The only constructor
        /// always fetches, and a failed read throws out of it, so callers never receive an object
        /// that still holds these defaults.
        /// </summary>
        private Guid _id = Guid.Empty;
        [System.ComponentModel.DataObjectField(true, false)]
        public Guid Id
        {
            get { return _id; }
        }

        private Guid _principal_EmpresasId = Guid.Empty;
        public Guid Principal_EmpresasId
        {
            get { return _principal_EmpresasId; }
        }

        private Guid _principal_TiposIndicacaoId = Guid.Empty;
        public Guid Principal_TiposIndicacaoId
        {
            get { return _principal_TiposIndicacaoId; }
        }

        private string _cpf_CNPJ = string.Empty;
        public string CPF_CNPJ
        {
            get { return _cpf_CNPJ; }
        }

        private string _nome_RazaoSocial = string.Empty;
        public string Nome_RazaoSocial
        {
            get { return _nome_RazaoSocial; }
        }

        private string _cep = string.Empty;
        public string Cep
        {
            get { return _cep; }
        }

        private string _logradouro = string.Empty;
        public string Logradouro
        {
            get { return _logradouro; }
        }

        private string _numero = string.Empty;
        public string Numero
        {
            get { return _numero; }
        }

        private string _complemento = string.Empty;
        public string Complemento
        {
            get { return _complemento; }
        }

        private string _bairro = string.Empty;
        public string Bairro
        {
            get { return _bairro; }
        }

        private string _municipio = string.Empty;
        public string Municipio
        {
            get { return _municipio; }
        }

        private string _uf = string.Empty;
        public string UF
        {
            get { return _uf; }
        }

        private Guid _telefoneTipo1 = Guid.Empty;
        public Guid TelefoneTipo1
        {
            get { return _telefoneTipo1; }
        }

        private string _telefone1DDD = string.Empty;
        public string Telefone1DDD
        {
            get { return _telefone1DDD; }
        }

        private string _telefone1 = string.Empty;
        public string Telefone1
        {
            get { return _telefone1; }
        }

        private Guid _telefoneTipo2 = Guid.Empty;
        public Guid TelefoneTipo2
        {
            get { return _telefoneTipo2; }
        }

        private string _telefone2DDD = string.Empty;
        public string Telefone2DDD
        {
            get { return _telefone2DDD; }
        }

        private string _telefone2 = string.Empty;
        public string Telefone2
        {
            get { return _telefone2; }
        }

        private Guid _telefoneTipo3 = Guid.Empty;
        public Guid TelefoneTipo3
        {
            get { return _telefoneTipo3; }
        }

        private string _telefone3DDD = string.Empty;
        public string Telefone3DDD
        {
            get { return _telefone3DDD; }
        }

        private string _telefone3 = string.Empty;
        public string Telefone3
        {
            get { return _telefone3; }
        }

        private string _email = string.Empty;
        public string Email
        {
            get { return _email; }
        }

        private string _observacao = string.Empty;
        public string Observacao
        {
            get { return _observacao; }
        }

        private decimal _comissaoPorc = 0;
        public decimal ComissaoPorc
        {
            get { return _comissaoPorc; }
        }

        private decimal _comissaoValor = 0;
        public decimal ComissaoValor
        {
            get { return _comissaoValor; }
        }

        private bool _pagamentoFatura = false;
        public bool PagamentoFatura
        {
            get { return _pagamentoFatura; }
        }

        private bool _situacao = false;
        public bool Situacao
        {
            get { return _situacao; }
        }

        /// <summary>
        /// Uses only the first phone. The masks are removed from the number and from the DDD, and
        /// the number is masked again with the patterns "#####-####" and "####-####". If RenderMask
        /// picks the nine-digit pattern for "912345678", then DDD "11" gives "(11) 91234-5678".
        /// </summary>
        public string TelefoneFormatado
        {
            get
            {
                string telefone = Talberia.MaskedString.RemoveMask(_telefone1);
                string ddd = Talberia.MaskedString.RemoveMask(_telefone1DDD);
                telefone = Talberia.MaskedString.RenderMask(telefone, new string[] { "#####-####", "####-####" });
                // Without a DDD, the result is just the masked number. With a DDD, the result has
                // the form "(DDD) number".
                if (ddd == string.Empty)
                    return Talberia.MaskedString.RenderMask(telefone, new string[] { "#####-####", "####-####" });
                else
                    return string.Format("({0}) {1}", ddd, telefone);
            }
        }

        #endregion //Propriedades

        /// <summary>
        /// Returns _id as the identity value that CSLA's ReadOnlyBase uses when it compares
        /// instances.
        /// </summary>
        protected override object GetIdValue()
        {
            return _id;
        }

        /// <summary>
        /// This is internal, meant for loader code that walks the reader's rows. The reader must be
        /// on a current row when Get is called.
        /// </summary>
        internal static IndicacaoViewChildInfo Get(SafeDataReader dr)
        {
            return new IndicacaoViewChildInfo(dr);
        }

        private IndicacaoViewChildInfo(SafeDataReader dr)
        {
            Fetch(dr);
        }

        /// <summary>
        /// Loads a <see cref ="IndicacaoViewChildInfo" /> object from the database.
        /// </summary>
        private void Fetch(SafeDataReader dr)
        {

            // Runs FetchObject first, so all the scalar fields are loaded before FetchChildren
            // runs.
            FetchObject(dr);
            FetchChildren(dr);
        }

        /// <summary>
        /// Loads a <see cref ="IndicacaoViewChildInfo" /> object from the database.
        /// </summary>
        private void FetchObject(SafeDataReader dr)
        {
            // Any failure while reading a column, such as a missing name or a wrong type, is
            // rethrown as DataReaderException, so callers see a single exception type.
            try
            {
                _id = dr.GetGuid("Id");
                _principal_EmpresasId = dr.GetGuid("Principal_EmpresasId");
                _principal_TiposIndicacaoId = dr.GetGuid("Principal_TiposIndicacaoId");
                // SafeDataReader returns empty values instead of DBNull, so null columns load as
                // an empty string, Guid.Empty, 0 or false.
                _cpf_CNPJ = dr.GetString("CPF_CNPJ");
                _nome_RazaoSocial = dr.GetString("Nome_RazaoSocial");
                _cep = dr.GetString("Cep");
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
                _telefone2DDD = dr.GetString("Telefone2DDD");
                _telefone2 = dr.GetString("Telefone2");
                _telefoneTipo3 = dr.GetGuid("TelefoneTipo3");
                _telefone3DDD = dr.GetString("Telefone3DDD");
                _telefone3 = dr.GetString("Telefone3");
                _email = dr.GetString("Email");
                _observacao = dr.GetString("Observacao");
                _comissaoPorc = dr.GetDecimal("ComissaoPorc");
                _comissaoValor = dr.GetDecimal("ComissaoValor");
                _pagamentoFatura = dr.GetBoolean("PagamentoFatura");
                _situacao = dr.GetBoolean("Situacao");
            }
            catch (Exception ex)
            {
                throw new DataReaderException(ex);
            }

        }

        private void FetchChildren(SafeDataReader dr)
        {
        }
    }
}
