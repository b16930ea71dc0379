// veldevikTsParser: the TypeScript language service as CysaTor's Parser calls it. Positions arrive
// as zero-based line and character; options arrive as the .NET FormatCodeOptions object.
var veldevikTsParser = (function () {
    var libFolder = "/typescript/lib/";

    // The .NET FormatCodeOptions properties; TypeScript names each with a lower-case first letter.
    var formatOptionNames = [
        "InsertSpaceAfterCommaDelimiter", "InsertSpaceAfterSemicolonInForStatements",
        "InsertSpaceBeforeAndAfterBinaryOperators", "InsertSpaceAfterKeywordsInControlFlowStatements",
        "InsertSpaceAfterFunctionKeywordForAnonymousFunctions",
        "InsertSpaceAfterOpeningAndBeforeClosingNonemptyParenthesis",
        "InsertSpaceAfterOpeningAndBeforeClosingNonemptyBrackets",
        "InsertSpaceAfterOpeningAndBeforeClosingTemplateStringBraces",
        "InsertSpaceAfterOpeningAndBeforeClosingJsxExpressionBraces", "InsertSpaceBeforeFunctionParenthesis",
        "PlaceOpenBraceOnNewLineForFunctions", "PlaceOpenBraceOnNewLineForControlBlocks",
        "IndentSize", "TabSize", "NewLineCharacter", "ConvertTabsToSpaces", "IndentStyle"];

    function camelCase(name) {
        return name.charAt(0).toLowerCase() + name.substring(1);
    }

    function toFormatSettings(options) {
        var settings = ts.getDefaultFormatCodeSettings();
        if (options) {
            formatOptionNames.forEach(function (name) {
                settings[camelCase(name)] = options[name];
            });
        }
        return settings;
    }

    function flattenTags(tags) {
        return (tags || []).map(function (tag) {
            return { name: tag.name, text: tag.text ? tag.text.map(function (part) { return part.text; }).join("") : "" };
        });
    }

    function toReferenceEntry(entry) {
        return {
            textSpan: entry.textSpan, fileName: entry.fileName, isWriteAccess: !!entry.isWriteAccess,
            isDefinition: !!entry.isDefinition, isInString: entry.isInString
        };
    }

    function createParser(site) {
        var documents = {};
        var host = {
            getCompilationSettings: function () { return { allowJs: true }; },
            getScriptFileNames: function () { return Object.keys(documents); },
            getScriptVersion: function (fileName) {
                return documents.hasOwnProperty(fileName) ? String(documents[fileName].version) : "0";
            },
            getScriptSnapshot: function (fileName) {
                var text = host.readFile(fileName);
                return text === undefined ? undefined : ts.ScriptSnapshot.fromString(text);
            },
            getCurrentDirectory: function () { return ""; },
            getDefaultLibFileName: function (options) { return libFolder + ts.getDefaultLibFileName(options); },
            fileExists: function (fileName) {
                return documents.hasOwnProperty(fileName) || libFile(fileName) !== undefined || site.fileExists(fileName);
            },
            readFile: function (fileName) {
                if (documents.hasOwnProperty(fileName))
                    return documents[fileName].text;
                var lib = libFile(fileName);
                if (lib !== undefined)
                    return lib;
                return site.fileExists(fileName) ? site.readAllTextFromFile(fileName) : undefined;
            },
            readDirectory: function (path, extensions, exclude, include, depth) {
                var files = site.readDirectory(path, extensions === undefined ? null : extensions,
                    exclude === undefined ? null : exclude, include === undefined ? null : include,
                    depth === undefined ? null : depth);
                var result = [];
                for (var i = 0; i < files.Length; i++)
                    result.push(files[i]);
                return result;
            }
        };

        function libFile(fileName) {
            if (fileName.indexOf(libFolder) !== 0)
                return undefined;
            var name = fileName.substring(libFolder.length);
            return veldevikTsLibFiles.hasOwnProperty(name) ? veldevikTsLibFiles[name] : undefined;
        }

        var service = ts.createLanguageService(host, ts.createDocumentRegistry());

        function getSourceFile(fileName) {
            return service.getProgram().getSourceFile(fileName);
        }

        function position(fileName, line, character) {
            return getSourceFile(fileName).getPositionOfLineAndCharacter(line, character);
        }

        return {
            replaceDocument: function (fileName, text) {
                var version = documents.hasOwnProperty(fileName) ? documents[fileName].version + 1 : 1;
                documents[fileName] = { text: text, version: version };
            },
            getSourceFile: getSourceFile,
            getCompletionsAtPosition: function (fileName, line, character) {
                return service.getCompletionsAtPosition(fileName, position(fileName, line, character), undefined);
            },
            getDiagnostics: function (fileName) {
                return service.getSyntacticDiagnostics(fileName).concat(service.getSemanticDiagnostics(fileName))
                    .map(function (diagnostic) {
                        return {
                            messageText: ts.flattenDiagnosticMessageText(diagnostic.messageText, "\n"),
                            start: diagnostic.start, length: diagnostic.length, category: diagnostic.category
                        };
                    });
            },
            getOutliningSpans: function (fileName) {
                return service.getOutliningSpans(fileName);
            },
            getClassifications: function (fileName) {
                var span = { start: 0, length: getSourceFile(fileName).text.length };
                return service.getSyntacticClassifications(fileName, span)
                    .concat(service.getSemanticClassifications(fileName, span));
            },
            getDefinitionAtPosition: function (fileName, line, character) {
                return service.getDefinitionAtPosition(fileName, position(fileName, line, character));
            },
            getReferencesAtPosition: function (fileName, line, character) {
                // The references of every symbol found, each with its isDefinition flag.
                var symbols = service.findReferences(fileName, position(fileName, line, character)) || [];
                return [].concat.apply([], symbols.map(function (symbol) { return symbol.references; }))
                    .map(toReferenceEntry);
            },
            findReferences: function (fileName, line, character) {
                var symbols = service.findReferences(fileName, position(fileName, line, character));
                return symbols && symbols.map(function (symbol) {
                    return { definition: symbol.definition, references: symbol.references.map(toReferenceEntry) };
                });
            },
            getSignatureHelpItems: function (fileName, line, character) {
                var help = service.getSignatureHelpItems(fileName, position(fileName, line, character), undefined);
                if (help) {
                    help.items.forEach(function (item) { item.tags = flattenTags(item.tags); });
                }
                return help;
            },
            getQuickInfoAtPosition: function (fileName, line, character) {
                var info = service.getQuickInfoAtPosition(fileName, position(fileName, line, character));
                if (info) {
                    info.tags = flattenTags(info.tags);
                }
                return info;
            },
            getIndentationAtPosition: function (fileName, line, character, options) {
                return service.getIndentationAtPosition(fileName, position(fileName, line, character), toFormatSettings(options));
            },
            getDocCommentTemplateAtPosition: function (fileName, line, character) {
                return service.getDocCommentTemplateAtPosition(fileName, position(fileName, line, character));
            },
            getFormattingEditsForDocument: function (fileName) {
                return service.getFormattingEditsForDocument(fileName, toFormatSettings());
            },
            getFormattingEditsForDocumentWithOptions: function (fileName, options) {
                return service.getFormattingEditsForDocument(fileName, toFormatSettings(options));
            },
            getDefaultFormatCodeOptions: function () {
                var settings = toFormatSettings(), result = {};
                formatOptionNames.forEach(function (name) {
                    var value = settings[camelCase(name)];
                    result[name] = typeof value === "boolean" || value === undefined ? !!value : value;
                });
                return result;
            },
            getFormattingEditsForRange: function (fileName, start, end) {
                return service.getFormattingEditsForRange(fileName, start, end, toFormatSettings());
            },
            getFormattingEditsForRangeWithOptions: function (fileName, start, end, options) {
                return service.getFormattingEditsForRange(fileName, start, end, toFormatSettings(options));
            },
            getFormattingEditsAfterKeystroke: function (fileName, line, character, key) {
                return service.getFormattingEditsAfterKeystroke(fileName, position(fileName, line, character), key, toFormatSettings());
            }
        };
    }

    return { createParser: createParser };
})();
