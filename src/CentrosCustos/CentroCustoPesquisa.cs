/*
 * Holds cost-centre search criteria and turns them into a SQL-style filter text. Each string
 * setter turns null into an empty string and raises PropertyHasChanged only when the value really
 * changes; Id and ParentId do the same for Guids. GetFilter reads every field and adds one
 * condition for each field that is not empty or Guid.Empty, joining them with AND. When
 * GenericFilter is set, it also appends an OR group over Nome, Codigo and Descricao, and it stores
 * the result in the field that Filter returns. Instances come only from New, since the constructor
 * is private.
 */
using System;

namespace FinanceiroLibrary.CentrosCustos
{
    /// <summary>
    /// Classe de projeção CentroCustoPesquisa
    /// Projeção que contém campos que podem ser utilizados em pesquisa de CentroCusto
    /// </summary>
	[Serializable()]
	public class CentroCustoPesquisa : Csla.Core.BusinessBase, OtimizaCsla.ISearchBase
	{
        #region [ Propriedades ]

        /// <summary>
        /// Filtro da Pesquisa
        /// </summary>
        public string Filter
        {
            // Returns the text stored by the last GetFilter call; it stays empty until GetFilter
            // runs and does not follow later property changes.
            get { return _filter; }
        }

        /// <summary>
        /// Identificador da Entidade CentroCustoPesquisa
        /// </summary>
		[System.ComponentModel.DataObjectField(true, false)]
        public Guid Id
		{
			get { return _id;}
			set
			{
				// Comparing first means that assigning the same Guid raises no change
				// notification.
				if (!_id.Equals(value))
				{
					_id = value;
					PropertyHasChanged("Id");
				}
			}
		}

        /// <summary>
        /// Nome do Centro de Custo
        /// </summary>
        public string Nome
        {
            get { return _nome; }
            set
            {
                // Turning null into an empty string keeps the field non-null, so the Equals call
                // below cannot throw and GetFilter treats a cleared value as unset.
                if (value == null) value = string.Empty;

                if (!_nome.Equals(value))
                {
                    _nome = value;
                    PropertyHasChanged("Nome");
                }
            }
        }

        /// <summary>
        /// Código do Centro de Custo
        /// </summary>
        public string Codigo
        {
            get { return _codigo; }
            set
            {
                if (value == null) value = string.Empty;

                if (!_codigo.Equals(value))
                {
                    _codigo = value;
                    PropertyHasChanged("Codigo");
                }
            }
        }

        /// <summary>
        /// Descricao
        /// </summary>
        public string Descricao
        {
            get { return _descricao; }
            set
            {
                if (value == null) value = string.Empty;

                if (!_descricao.Equals(value))
                {
                    _descricao = value;
                    PropertyHasChanged("Descricao");
                }
            }
        }

        /// <summary>
        /// Ordem Hierarquica
        /// </summary>
        public string Ordem
        {
            get { return _ordem; }
            set
            {
                if (value == null) value = string.Empty;

                if (!_ordem.Equals(value))
                {
                    _ordem = value;
                    PropertyHasChanged("Ordem");
                }
            }
        }

        /// <summary>
        /// Nivel do Centro de Custo
        /// </summary>
        public string Nivel
        {
            get { return _nivel; }
            set
            {
                if (value == null) value = string.Empty;

                if (!_nivel.Equals(value))
                {
                    _nivel = value;
                    PropertyHasChanged("Nivel");
                }
            }
        }

        /// <summary>
        /// Centro de Custo Pai
        /// </summary>
        public Guid ParentId
        {
            get { return _parentId; }
            set
            {
                // Setting Guid.Empty makes GetFilter leave out the ParentId condition.
                if (!_parentId.Equals(value))
                {
                    _parentId = value;
                    PropertyHasChanged("ParentId");
                }
            }
        }

        /// <summary>
        /// Indica se o Registro está Ativo
        /// </summary>
        public string Ativo
        {
            get { return _ativo; }
            set
            {
                if (value == null) value = string.Empty;

                if (!_ativo.Equals(value))
                {
                    _ativo = value;
                    PropertyHasChanged("Ativo");
                }
            }
        }

        /// <summary>
        /// Filtro Genérico
        /// </summary>
        /// <example>Filtro que retorna a pesquisa por "campo1" LIKE @Filtro OR "campo2" LIKE @Filtro OR "campo3" LIKE @Filtro</example>
        public string GenericFilter
        {
            get { return _genericFilter; }
            set
            {
                if (value == null) value = string.Empty;

                if (!_genericFilter.Equals(value))
                {
                    _genericFilter = value;
                    PropertyHasChanged("GenericFilter");
                }
            }
        }        
		
		#endregion

        #region [ Declaração de Variáveis ]

        /// <summary>
        /// Every field starts empty or at Guid.Empty, which GetFilter reads as a field left out of
        /// the search.
        /// </summary>
        private string _filter = string.Empty;
        private Guid _id = Guid.Empty;
        private string _nome = string.Empty;
        private string _codigo = string.Empty;
        private string _descricao = string.Empty;
        private string _ordem = string.Empty;
        private string _nivel = string.Empty;
        private Guid _parentId = Guid.Empty;
        private string _ativo = string.Empty;
        private string _genericFilter = string.Empty;

        #endregion

        /// <summary>
        /// Private, so callers must go through New.
        /// </summary>
        private CentroCustoPesquisa()
		{
		}

        /// <summary>
        /// Cria uma instância da Classe de CentroCustoPesquisa
        /// </summary>
        /// <returns></returns>
		public static CentroCustoPesquisa New()
		{
			return new CentroCustoPesquisa();
		}

        /// <summary>
        /// Retorna o Filtro da Classe de CentroCustoPesquisa
        /// </summary>
        /// <returns></returns>
		public string GetFilter()
		{
            // Each condition is written with a trailing separator so that any combination can be
            // appended in sequence; the last separator is cut off after the builder is read.
            System.Text.StringBuilder filterString = new System.Text.StringBuilder();
            if (_id != Guid.Empty)
                filterString.Append(string.Format(@"Id = '{0}' AND ", _id));
            // Nome, Codigo and Descricao are wrapped in % on both sides, so they match any value
            // containing the text; the values pass through FilterParser.Parse before being placed
            // inside the quotes.
            if (!string.IsNullOrEmpty(_nome))
                filterString.Append(string.Format(@"Nome LIKE '%{0}%' AND ", OtimizaCsla.FilterParser.Parse(_nome)));
            if (!string.IsNullOrEmpty(_codigo))
                filterString.Append(string.Format(@"Codigo LIKE '%{0}%' AND ", OtimizaCsla.FilterParser.Parse(_codigo)));
            if (!string.IsNullOrEmpty(_descricao))
                filterString.Append(string.Format(@"Descricao LIKE '%{0}%' AND ", OtimizaCsla.FilterParser.Parse(_descricao)));
            if (!string.IsNullOrEmpty(_ordem))
                filterString.Append(string.Format("Ordem LIKE '{0}' AND ", OtimizaCsla.FilterParser.Parse(_ordem)));
            if (!string.IsNullOrEmpty(_nivel))
                filterString.Append(string.Format("Nivel LIKE '{0}' AND ", OtimizaCsla.FilterParser.Parse(_nivel)));
            if (_parentId != Guid.Empty)
                filterString.Append(string.Format(@"ParentId = '{0}' AND ", _parentId));
            if (!string.IsNullOrEmpty(_ativo))
                filterString.Append(string.Format("Ativo LIKE '{0}' AND ", OtimizaCsla.FilterParser.Parse(_ativo)));

            // GenericFilter is parsed once and searched in all three text columns. When other
            // conditions exist, the trailing AND of the last one joins them to this group, giving
            // for example Id = '...' AND (Nome LIKE '%x%' OR ...).
            if (!(_genericFilter == string.Empty))
            {
                string _genericFilterParsed = OtimizaCsla.FilterParser.Parse(_genericFilter);
                filterString.Append(@"(");
                filterString.Append(string.Format(@"Nome LIKE '%{0}%' OR ", _genericFilterParsed));
                filterString.Append(string.Format(@"Codigo LIKE '%{0}%' OR ", _genericFilterParsed));
                filterString.Append(string.Format(@"Descricao LIKE '%{0}%' OR ", _genericFilterParsed));
                filterString.Append(@")");
            }

            string resultString = filterString.ToString();
            // Trace: with only Nome = "a" the text is "Nome LIKE '%a%' AND ", and the
            // five-character tail " AND " is removed. With GenericFilter set, the text ends in
            // "'%x%' OR )", and removing four characters from the start of " OR )" leaves
            // "'%x%')". An empty string skips both checks, which would otherwise call Substring
            // with a negative start.
            if (!(resultString == string.Empty))
            {
                //validação para identificação de parser vazio e remoção do "AND" do final da string.
                if (resultString.Substring(resultString.Length - 5 , 5) == " AND " )
                    resultString = resultString.Remove(resultString.Length - 5, 5);

                //validação para identificação de parser vazio e remoção do "OR" do final da string.
                if (resultString.Substring(resultString.Length - 5, 5) == " OR )")
                    resultString = resultString.Remove(resultString.Length - 5, 4);
            }

            // Caching the result here is what Filter returns afterwards.
            _filter = resultString;

            return _filter;
		}
	}
}
