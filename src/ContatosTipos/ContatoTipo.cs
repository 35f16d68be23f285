/*
 * Holds one contact type record as an editable business object. It has a Guid key created at
 * construction, plus a code and a description. Both setters trim their input and raise change
 * notification only when the trimmed value differs. Loading, saving, rules and permissions live in
 * the other partial parts of the class.
 */
using System;
using Csla;
using Csla.Validation;
using System.ComponentModel;
using CoreLibrary;
using PrincipalLibrary.Historicos;

namespace FinanceiroLibrary.ContatosTipos
{
    [Serializable]
    public partial class ContatoTipo : HistoricoBusinessBase<ContatoTipo>
    {
        #region Atributos

        /// <summary>
        /// The key exists before the first insert, so a new record already carries it. FetchObject
        /// overwrites it with the stored value when a row is loaded.
        /// </summary>
        private Guid _id = Guid.NewGuid();
        private string _codigo = string.Empty;
        private string _descricao = string.Empty;

        #endregion

        #region Construtores

        protected ContatoTipo() { }

        #endregion

        #region PropertyInfo

            [DataObjectField(true, false)]
            public Guid Id { get { return _id; } }
            
            [DisplayName("Código")]
            public string Codigo
            {
                get { return _codigo; }
                set
                {
                    // Null becomes empty and surrounding spaces are trimmed, so "  AB " is stored
                    // as "AB". Assigning a value that is equal after trimming raises no
                    // PropertyHasChanged, so the object does not turn dirty.
                    if(value == null) { value = string.Empty; }
                    value = value.Trim();
                    if (!_codigo.Equals(value))
                    {
                        _codigo = value;
                        PropertyHasChanged("Codigo");
                    }
                }
            }
            
            [DisplayName("Descrição")]
            public string Descricao
            {
                get { return _descricao; }
                set
                {
                    if(value == null) { value = string.Empty; }
                    value = value.Trim();
                    if (!_descricao.Equals(value))
                    {
                        _descricao = value;
                        PropertyHasChanged("Descricao");
                    }
                }
            }
        #endregion

        #region Methods

        /// <summary>
        /// Gives the framework base class the Guid to use as this object's identity value.
        /// </summary>
        protected override object GetIdValue()
        {
            return _id;
        }

        #endregion
    }
}
