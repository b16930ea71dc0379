// Puts together the Parser bundle that CysaTor embeds: TypeScript's compiler, the default library
// declarations that the language service reads, and our wrapper (wrapper.js).
// Usage: node make-bundle.js <output file>
var fs = require("fs");
var path = require("path");

var libDir = path.join(__dirname, "..", "node_modules", "typescript", "lib");
var libFiles = {};

// lib.d.ts and every library it references, directly or through another library.
function addLib(name) {
    if (libFiles.hasOwnProperty(name))
        return;
    var text = fs.readFileSync(path.join(libDir, name), "utf8");
    libFiles[name] = text;
    var reference = /\/\/\/\s*<reference\s+lib="([^"]+)"/g, match;
    while ((match = reference.exec(text)) !== null)
        addLib("lib." + match[1].toLowerCase() + ".d.ts");
}
addLib("lib.d.ts");

var output = process.argv[2];
fs.mkdirSync(path.dirname(output), { recursive: true });
fs.writeFileSync(output,
    fs.readFileSync(path.join(libDir, "typescript.js"), "utf8") +
    "\nvar veldevikTsLibFiles = " + JSON.stringify(libFiles) + ";\n" +
    fs.readFileSync(path.join(__dirname, "wrapper.js"), "utf8"));
