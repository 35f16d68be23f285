/*
 * Builds a read-only row of parameter settings from a data reader that is already positioned on a
 * row. The internal factory Get calls a private constructor, which runs Fetch; Fetch copies the
 * named columns into private fields. The public getters expose those fields and have no setters.
 * Any read failure is rethrown as DataReaderException.
 */
using System;
using System.Text;
using System.Data;
using Csla.Data;
using Csla;

namespace FinanceiroLibrary.Parametros
{
  [Serializable()]
  public class ParametroViewChildInfo : ReadOnlyBase<ParametroViewChildInfo>
  {
    #region " Atributos da Classe "

    private Guid _id = Guid.Empty;
    private Guid _grupoGerencialId = Guid.Empty;
    private bool _emailCopiaOculta;
    private int _tamanhoLogoBoleto;
    private int _larguraLogoBoleto;
    private int _alturaLogoBoleto;
    private int _quantidadeMaximaRegistrosGrid;
    private int _diasAlertaCertificadoVencido;
    private string _ultimaConsultaWebServiceDataHora;
    private string _diasLimiteUtilizacao;

    private bool _registrarLogSql;
    private bool _limparLogSql;
    /// <summary>
    /// The 30 is only an initial value; FetchObject assigns ValidadeLogSql on every successful
    /// load, so a fetched instance carries the database value.
    /// </summary>
    private int _validadeLogSql = 30;

    #endregion

    #region " Propriedades da Classe "

    /// <summary>
    /// Marks Id as the primary key, and not an identity column, for data-binding components that
    /// read DataObjectField.
    /// </summary>
    [System.ComponentModel.DataObjectField(true, false)]
    public Guid Id
    {
      get { return _id; }
    }

    public Guid GrupoGerencialId
    {
      get { return _grupoGerencialId; }
    }

    public bool EmailCopiaOculta
    {
      get { return _emailCopiaOculta; }
    }

    public int TamanhoLogoBoleto
    {
      get { return _tamanhoLogoBoleto; }
    }

    public int LarguraLogoBoleto
    {
      get { return _larguraLogoBoleto; }
    }

    public int AlturaLogoBoleto
    {
      get { return _alturaLogoBoleto; }
    }

    public int QuantidadeMaximaRegistrosGrid
    {
      get { return _quantidadeMaximaRegistrosGrid; }
    }

    public int DiasAlertaCertificadoVencido
    {
      get { return _diasAlertaCertificadoVencido; }
    }

    public string UltimaConsultaWebServiceDataHora
    {
      get { return _ultimaConsultaWebServiceDataHora; }
    }

    public string DiasLimiteUtilizacao
    {
      get { return _diasLimiteUtilizacao; }
    }

    public bool RegistrarLogSql
    {
      get { return _registrarLogSql; }
    }

    public bool LimparLogSql
    {
      get { return _limparLogSql; }
    }

    public int ValidadeLogSql
    {
      get { return _validadeLogSql; }
    }
    
    #endregion

    #region " Métodos "

    /// <summary>
    /// The base class uses this value to identify the object, so two instances with the same Id are
    /// treated as the same row.
    /// </summary>
    protected override object GetIdValue()
    {
      return _id;
    }

    #endregion

    #region " Factory Methods "

    /// <summary>
    /// Internal, so only code in this assembly creates instances. The reader is not advanced here;
    /// the caller must call Read first and gets one object per row.
    /// </summary>
    internal static ParametroViewChildInfo Get(SafeDataReader dr)
    {
      return new ParametroViewChildInfo(dr);
    }

    #endregion

    #region " Data Access "

    private ParametroViewChildInfo(SafeDataReader dr)
    {
      Fetch(dr);
    }

    private void Fetch(SafeDataReader dr)
    {
      FetchObject(dr);
      FetchChildren(dr);
    }

    private void FetchObject(SafeDataReader dr)
    {
      try
      {
        // SafeDataReader turns database nulls into defaults, such as Guid.Empty, 0, false or an
        // empty string, so a null column does not throw.
        _id = dr.GetGuid("Id");
        _grupoGerencialId = dr.GetGuid("GrupoGerencialId");
        _emailCopiaOculta = dr.GetBoolean("EmailCopiaOculta");
        _tamanhoLogoBoleto = dr.GetInt32("TamanhoLogoBoleto");
        _larguraLogoBoleto = dr.GetInt32("LarguraLogoBoleto");
        _alturaLogoBoleto = dr.GetInt32("AlturaLogoBoleto");
        _quantidadeMaximaRegistrosGrid = dr.GetInt32("QuantidadeMaximaRegistrosGrid");
        _diasAlertaCertificadoVencido = dr.GetInt32("DiasAlertaCertificadoVencido");
        _ultimaConsultaWebServiceDataHora = dr.GetString("UltimaConsultaWebServiceDataHora");
        _diasLimiteUtilizacao = dr.GetString("DiasLimiteUtilizacao");
        
        _registrarLogSql = dr.GetBoolean("RegistrarLogSql");
        _limparLogSql = dr.GetBoolean("LimparLogSql");
        _validadeLogSql = dr.GetInt32("ValidadeLogSql");
      }
      catch (Exception ex)
      {
        // A missing column name or a type mismatch also lands here, so callers see a single
        // exception type with the cause kept as the inner exception.
        throw new DataReaderException(ex);
      }
    }

    private void FetchChildren(SafeDataReader dr)
    {
    }

    #endregion
  }
}
