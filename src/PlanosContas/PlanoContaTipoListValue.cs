/*
 * Maps the plano de conta type codes D, R and T to descriptions and to PlanoContaTipoEnum by
 * position, so the item order in AddItems must follow the enum. Every helper builds a new list
 * through Get. The enum overloads index that list directly, while the string overloads scan it.
 */
using System;

using Csla;

namespace FinanceiroLibrary.PlanosContas
{
  [Serializable]
  public class PlanoContaTipoListValue : NameValueListBase<String, String>
  {
    #region Construtores
    private PlanoContaTipoListValue() { AddItems(); }
    #endregion

    #region Métodos

    public static PlanoContaTipoListValue Get() { return new PlanoContaTipoListValue(); }

    #endregion

    private void AddItems()
    {
      this.RaiseListChangedEvents = false;
      this.IsReadOnly = false;

      this.Add(new NameValuePair("D", "Despesa"));
      this.Add(new NameValuePair("R", "Receita"));
      this.Add(new NameValuePair("T", "Transferência"));

      this.IsReadOnly = true;
      this.RaiseListChangedEvents = true;
    }

    public static string GetCodigo(PlanoContaTipoEnum tipoEnum)
    {
      return Get()[(int)tipoEnum].Key;
    }

    public static string GetValor(PlanoContaTipoEnum tipoEnum)
    {
      return Get()[(int)tipoEnum].Value;
    }

    public static string GetValor(string codigo)
    {
      PlanoContaTipoListValue lista = Get();
      for (int i = 0; i < lista.Count; i++)
        if (lista[i].Key == codigo)
          return lista[i].Value;
      // An unknown code gives an empty string instead of throwing.
      return string.Empty;
    }

    /// <summary>
    /// O tipo pelo código (D, R, T) ou pela descrição; Despesa quando não encontrado.
    /// </summary>
    public static PlanoContaTipoEnum GetEnum(string codigo)
    {
      PlanoContaTipoListValue lista = Get();
      for (int i = 0; i < lista.Count; i++)
        if (lista[i].Key == codigo || lista[i].Value == codigo)
          return (PlanoContaTipoEnum)Enum.ToObject(typeof(PlanoContaTipoEnum), i);
      return PlanoContaTipoEnum.Despesa;
    }

  }
}
