using System;
using System.Collections.Generic;

namespace ScriptParser
{
    /// <summary>
    /// Строит дерево узлов скрипта:
    /// form { size(W, H); group("Текст", L, T, W, H) { ... } checkbox(ref, "Текст", L, T); ... onshow { ... } }.
    /// </summary>
    internal class Parser
    {
        /// <summary>
        /// Текст скрипта.
        /// </summary>
        private string src;
        /// <summary>
        /// Лексемы скрипта.
        /// </summary>
        private List<Lexem> lexems;
        /// <summary>
        /// Номер текущей лексемы.
        /// </summary>
        private int pos;
        /// <summary>
        /// Типы лексем аргументов элемента.
        /// </summary>
        private static readonly LexemType[] argTypes = { LexemType.identifier, LexemType.number, LexemType.hexNumber, LexemType.stringLiteral };

        /// <summary>
        /// Разбирает скрипт.
        /// </summary>
        /// <param name="src">Текст скрипта.</param>
        /// <returns>Нод формы.</returns>
        /// <exception cref="FormatException">Ошибка в скрипте, с указанием строки и столбца.</exception>
        internal static FormFuncNode Parse(string src)
        {
            Parser p = new Parser { src = src, lexems = Lexer.Parse(src) };
            p.Ensure(LexemType.identifier, "form");
            FormFuncNode form = new FormFuncNode { Nodes = p.ParseBlock() };
            p.Ensure(LexemType.eof);
            return form;
        }

        /// <summary>
        /// Разбирает элементы в фигурных скобках.
        /// </summary>
        private List<Node> ParseBlock()
        {
            List<Node> nodes = new List<Node>();
            Ensure(LexemType.curlyOpen);
            while (!Check(LexemType.curlyClose))
            {
                if (!Check(LexemType.semicolon))
                {
                    nodes.Add(ParseElement());
                }
            }
            return nodes;
        }

        /// <summary>
        /// Разбирает элемент: имя(аргументы) { тело }.
        /// </summary>
        private Node ParseElement()
        {
            Lexem start = Ensure(LexemType.identifier);
            List<Lexem> args = new List<Lexem>();
            if (Check(LexemType.parenOpen) && !Check(LexemType.parenClose))
            {
                do
                {
                    Lexem a = lexems[pos++];
                    if (!a.Type.IsAnyOf(argTypes))
                    {
                        throw Lexer.Error(src, a.Offset, string.Format("ожидался аргумент, найдено '{0}'", a.Value));
                    }
                    args.Add(a);
                } while (Check(LexemType.comma));
                Ensure(LexemType.parenClose);
            }
            Node node;
            switch (start.Value)
            {
                case "size":
                    node = new SizeFuncNode { Width = Int(start, args, 0), Height = Int(start, args, 1) };
                    break;
                case "group":
                    node = new GroupFuncNode { Text = Arg(start, args, 0, LexemType.stringLiteral).Value, Left = Int(start, args, 1),
                        Top = Int(start, args, 2), Width = Int(start, args, 3), Height = Int(start, args, 4), Nodes = ParseBlock() };
                    break;
                case "checkbox":
                    node = new CheckBoxFuncNode { Ref = Ref(start, args), Text = Arg(start, args, 1, LexemType.stringLiteral).Value,
                        Left = Int(start, args, 2), Top = Int(start, args, 3) };
                    break;
                case "combobox":
                    ComboBoxFuncNode combo = new ComboBoxFuncNode { Ref = Ref(start, args), Text = Arg(start, args, 1, LexemType.stringLiteral).Value,
                        Left = Int(start, args, 2), Top = Int(start, args, 3), Width = Int(start, args, 4), Cases = new List<string>() };
                    for (int i = 5; i < args.Count; i++)
                    {
                        combo.Cases.Add(Arg(start, args, i, LexemType.stringLiteral).Value);
                    }
                    node = combo;
                    break;
                case "hexdigit":
                    node = new HexDigitFuncNode { Ref = Ref(start, args), Text = Arg(start, args, 1, LexemType.stringLiteral).Value,
                        Left = Int(start, args, 2), Top = Int(start, args, 3), Bottom = Int(start, args, 4), SymbolsCount = Int(start, args, 5) };
                    break;
                case "digit":
                    node = new DigitFuncNode { Ref = Ref(start, args), Text = Arg(start, args, 1, LexemType.stringLiteral).Value,
                        Left = Int(start, args, 2), Top = Int(start, args, 3), Width = Int(start, args, 4) };
                    break;
                case "picture":
                    node = new PictureFuncNode { Ref = Ref(start, args), Name = Arg(start, args, 1, LexemType.stringLiteral).Value,
                        Left = Int(start, args, 2), Top = Int(start, args, 3) };
                    break;
                default:
                    node = new UnknownFuncNode { Name = start.Value, Text = lexems[pos].Type == LexemType.curlyOpen ? Body() : string.Empty };
                    break;
            }
            node.Offset = start.Offset;
            node.Length = lexems[pos - 1].Offset + lexems[pos - 1].Length - start.Offset;
            return node;
        }

        /// <summary>
        /// Пропускает тело функции скрипта до парной фигурной скобки.
        /// </summary>
        /// <returns>Текст между фигурными скобками.</returns>
        private string Body()
        {
            Lexem open = Ensure(LexemType.curlyOpen);
            for (int depth = 1; depth > 0; pos++)
            {
                if (lexems[pos].Type == LexemType.eof)
                {
                    throw Lexer.Error(src, open.Offset, "нет парной скобки '}'");
                }
                depth += lexems[pos].Type == LexemType.curlyOpen ? 1 : lexems[pos].Type == LexemType.curlyClose ? -1 : 0;
            }
            return src.Substring(open.Offset + 1, lexems[pos - 1].Offset - open.Offset - 1);
        }

        /// <summary>
        /// Возвращает аргумент элемента заданного типа.
        /// </summary>
        private Lexem Arg(Lexem start, List<Lexem> args, int i, params LexemType[] types)
        {
            if (i >= args.Count)
            {
                throw Lexer.Error(src, start.Offset, string.Format("у '{0}' нет аргумента {1}", start.Value, i + 1));
            }
            if (!args[i].Type.IsAnyOf(types))
            {
                throw Lexer.Error(src, args[i].Offset, string.Format("неверный аргумент {0} у '{1}': {2}", i + 1, start.Value, args[i].Value));
            }
            return args[i];
        }

        /// <summary>
        /// Возвращает числовой аргумент элемента (десятичный или 0x...).
        /// </summary>
        private int Int(Lexem start, List<Lexem> args, int i)
        {
            Lexem a = Arg(start, args, i, LexemType.number, LexemType.hexNumber);
            try
            {
                return a.Type == LexemType.hexNumber ? Convert.ToInt32(a.Value.Substring(2), 16) : int.Parse(a.Value);
            }
            catch (OverflowException)
            {
                throw Lexer.Error(src, a.Offset, string.Format("неверный аргумент {0} у '{1}': {2}", i + 1, start.Value, a.Value));
            }
        }

        /// <summary>
        /// Возвращает ссылку элемента (первый аргумент).
        /// </summary>
        private object Ref(Lexem start, List<Lexem> args)
        {
            return Arg(start, args, 0, LexemType.identifier).Value;
        }

        /// <summary>
        /// Переходит к следующей лексеме, если текущая заданного типа.
        /// </summary>
        private bool Check(LexemType type)
        {
            if (lexems[pos].Type != type)
            {
                return false;
            }
            pos++;
            return true;
        }

        /// <summary>
        /// Возвращает текущую лексему и переходит к следующей; иначе ошибка.
        /// </summary>
        private Lexem Ensure(LexemType type, string value = null)
        {
            Lexem l = lexems[pos];
            if (l.Type != type || (value != null && l.Value != value))
            {
                throw Lexer.Error(src, l.Offset, string.Format("ожидалось {0}, найдено '{1}'", value ?? type.ToString(), l.Value));
            }
            pos++;
            return l;
        }
    }
}
